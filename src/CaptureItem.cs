/*
 * Drops a capture item onto a CaptureDragon, shakes it, then has the dragon resolve the capture.
 * The coroutine handle doubles as the isCapture flag. On success it is cleared before the item and
 * dragon are lifted away, and on failure Hide clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using SA.Common.Animation;

public class CaptureItem : MonoBehaviour
{
	Coroutine m_captureCoroutine;
	public float moveDistance = 14f;
	public float moveTime = 1f;
	public GameObject[] captureObjs;

	public bool isCapture
	{
		get
		{
			return m_captureCoroutine != null;
		}
	}

    public void Capture(bool isSuccess, CaptureDragon captureDragon)
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "capture_start");
		gameObject.SetActive(true);

		// Only the first object shows during the drop; the rest appear on landing, so captureObjs
		// must hold at least one entry.
		captureObjs[0].SetActive(true);
		for (int idx = 1; idx < captureObjs.Length; idx++)
		{
			captureObjs[idx].SetActive(false);
		}

		// A new capture cancels one that is still running.
		if (m_captureCoroutine != null)
		{
			StopCoroutine(m_captureCoroutine);
		}

		m_captureCoroutine = StartCoroutine(_Capture(isSuccess, captureDragon));
	}

	IEnumerator _Capture(bool isSuccess, CaptureDragon captureDragon)
	{
		Vector3 targetPosition = captureDragon.transform.position;

		Vector3 currentPosition = targetPosition;
		currentPosition.y += moveDistance;
		transform.position = currentPosition;

		float timer = 0f;
		while (timer < moveTime)
		{
			timer += Time.deltaTime;
			// Linear descent from moveDistance above the dragon: with 14 and a 1 s moveTime, at
			// 0.5 s the item is 7 units above.
			currentPosition.y = targetPosition.y + (moveDistance * (1 - Mathf.Clamp01(timer / moveTime)));
			transform.position = currentPosition;

			yield return null;
		}

		timer = 0f;
		for (int idx = 1; idx < captureObjs.Length; idx++)
		{
			captureObjs[idx].SetActive(true);
		}
		SA_iTween.ShakePosition(gameObject, new Vector3(0.04f, 0.02f, 0f), 1f);


		while (timer < 1f)
		{
			timer += Time.deltaTime;
			yield return null;
		}

		

		captureDragon.Capture(isSuccess);
		

		if (isSuccess)
		{
			m_captureCoroutine = null;
			yield return new WaitForSeconds(2f);
			timer = 0f;

			while (timer < moveTime)
			{
				timer += Time.deltaTime;

				currentPosition = transform.position;
				// The dragon is carried up with the item, reaching moveDistance above its start
				// when the timer hits moveTime.
				currentPosition.y = targetPosition.y + (moveDistance * Mathf.Clamp01(timer / moveTime));
				transform.position = currentPosition;
				captureDragon.transform.position = currentPosition;
				yield return null;
			}
		}
		else
		{
			Hide();
		}
	}

	public void Hide()
	{
		m_captureCoroutine = null;
		gameObject.SetActive(false);
	}
}
