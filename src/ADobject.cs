/*
 * Runs a tappable object that slides in, opens an advertisement popup when tapped, and plays a
 * closing animation before hiding. Show places it and MovePosition tweens it, marking it ready
 * only after the move time has passed. Update starts one press coroutine at a time, and a press
 * becomes a click only if the pointer is released while over the collider. OnClick sets
 * isShowADPopup, which blocks Show until EndAD reports the popup result and schedules Hide after
 * the closing animation.
 */
using System.Collections;
using UnityEngine;
using Lorneren;
using Spine.Unity;
using Spine;

public class ADObject : MonoBehaviour
{
	public bool isShow { get; private set;}
	public bool isShowADPopup { get; private set; }
	public Camera viewCamera;
	/// <summary>
	/// True while a press coroutine runs; Update ignores all new input until it clears.
	/// </summary>
	bool mPressed = false;
	public SkeletonAnimation spineObj;
	public Vector3 startPosition;
	public Vector3 endPosition;
	public bool isReadyAD;
	public float TransitionDuration = 1f;

	void Start ()
	{
		// Looks for a Camera on this object or its nearest ancestor, then on the tk2dCamera
		// instance, then Camera.main, stopping at the first one found.
		if (viewCamera == null)
		{
			Transform t = transform;

			while (t && t.GetComponent<Camera>() == null)
				t = t.parent;

			if (t && t.GetComponent<Camera>() != null)
			{
				viewCamera = t.GetComponent<Camera>();
			}
			if (viewCamera == null && tk2dCamera.Instance)
				viewCamera = tk2dCamera.Instance.GetComponent<Camera>();

			if (viewCamera == null)
				viewCamera = Camera.main;
		}
	}

	void Update ()
	{
		if (mPressed)
			return;

		// Button for multitouch devices
		bool handled = false;

		if (Input.multiTouchEnabled)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch coord = Input.GetTouch(i);
				if (coord.phase != TouchPhase.Began)
			        				continue;
					
				Ray ray = viewCamera.ScreenPointToRay(coord.position);
				RaycastHit rayHit;
				// Any collider hit slightly short of this collider's hit distance counts as
				// covering it; the 0.01 margin keeps this collider's own surface from matching.
				if (GetComponent<Collider>().Raycast(ray, out rayHit, 100000000f))
				{
					// Make sure we're not obscured
					if (Physics.Raycast(ray, rayHit.distance - 0.01f))
						continue;

					StartCoroutine(coHandleButtonPress(coord.fingerId));
					handled = true;
					break;
				}
			}
		}

		// If we have not yet handled it, try regular touches
		if (!handled && Input.GetMouseButtonDown(0))
		{
			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit rayHit;
			if (GetComponent<Collider>().Raycast(ray, out rayHit, 100000000f))
			{
				// Make sure we're not obscured
				if (Physics.Raycast(ray, rayHit.distance - 0.01f))
					return;

				// A fingerId of -1 tells the press coroutine to follow the mouse button instead of
				// a finger.
				StartCoroutine(coHandleButtonPress(-1));
			}
		}
    }

	IEnumerator coHandleButtonPress(int fingerId)
	{
		mPressed = true;

		bool buttonPressed = true;

		while (true)
		{
			Vector3 cursorPosition = Vector3.zero;
			bool cursorActive = true;
			// A finger stays active only while it is still listed and has not ended or been
			// cancelled.
			if (fingerId != -1)
			{
				// Make sure the finger is still valid
				bool validFinger = false;
				for (int j = 0; j < Input.touchCount; ++j)
				{
					Touch touch2 = Input.GetTouch(j);
					if (touch2.fingerId == fingerId)
					{
						if (touch2.phase == TouchPhase.Canceled || touch2.phase == TouchPhase.Ended)
						{
							break;
						}
						else
						{
							cursorPosition = touch2.position;
							validFinger = true;
						}
					}
				}
				if (!validFinger)
					cursorActive = false;
			}
			else
			{
				if (!Input.GetMouseButton(0))
					cursorActive = false;

				cursorPosition = Input.mousePosition;
			}

			// On the release frame the loop exits before raycasting, so the click depends on
			// whether the pointer was over the collider on the previous frame.
			if (!cursorActive)
				break;

			Ray ray = viewCamera.ScreenPointToRay(cursorPosition);
			RaycastHit hitInfo;
			// Dragging off the collider disarms the click, and dragging back on re-arms it.
			bool colliderHit = GetComponent<Collider>().Raycast(ray, out hitInfo, float.PositiveInfinity);

			// Check for state change
			if (buttonPressed && !colliderHit)
				buttonPressed = false;
			else if (!buttonPressed & colliderHit)
				buttonPressed = true;

			yield return 0;
		}
		// If we were not cancelled, perform click action
		if (buttonPressed)
			OnClick();

		mPressed = false;
	}

	public void OnClick()
	{
		if(isReadyAD == false)
			return;
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "egg_touch");

		isShowADPopup = true;
		Debug.Log("여기서 광고팝업 노출 팝업 결과는 EndAD함수 호출");
		UI_Singleton<GameLayer>.Instance.ShowAdvertisementPopup();
	}

	public void Show(Vector3 startPosition, Vector3 endPosition)
	{
		if (isShowADPopup)
			return;
		
		isShow = true;

		this.startPosition = startPosition;
		this.endPosition = endPosition;
		gameObject.SetActive(true);
		MovePosition();
	}

	public void MovePosition()
	{
		// Cleared first so the object cannot be tapped mid-slide; z is forced to 0.
		isReadyAD = false;
		transform.localPosition = new Vector3(startPosition.x, startPosition.y, 0);
		SA.Common.Animation.SA_iTween.MoveTo (gameObject, SA.Common.Animation.SA_iTween.Hash ("x", endPosition.x, "y",endPosition.y,
			"easeType", SA.Common.Animation.EaseType.linear, "time", TransitionDuration, "islocal", true, "ignoretimescale", true));
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "egg_start");
		spineObj.state.SetAnimation (0, "start", false);
		spineObj.state.AddAnimation (0, "idle", true, 0.0f);
		
		// OnMoveComplete runs 0.1 s after the tween's duration, e.g. at 1.1 s for the default 1 s,
		// so readiness follows the end of the move.
		Invoke("OnMoveComplete", TransitionDuration+0.1f);
	}

	public void OnMoveComplete()
	{
		isReadyAD = true;
	}

	public void Hide()
	{
		isShow = false;
		StopAllCoroutines();
		gameObject.SetActive(false);
		transform.localPosition = new Vector3(0, 9999, 0); // 화면 오프
	}

	public void EndAD(bool isShowSuccess, bool hideEgg = true)
	{
		isShowADPopup = false;
		// With hideEgg false only the popup flag is cleared, leaving the object shown and its
		// ready state as it was.
		if (hideEgg)
		{
			isReadyAD = false;
			Spine.TrackEntry track = null;
			if (isShowSuccess)
			{
				track = spineObj.state.SetAnimation (0, "end_reward", false);
				SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "get");
			}
			else
			{
				track = spineObj.state.SetAnimation (0, "end", false);
			}

			Debug.Log("track.TrackEnd  : " + track.TrackEnd);

			// Hides when the closing animation's duration has passed; without a track it hides at
			// once.
			StartCoroutine(_delayHide(track != null && track.Animation != null ? track.Animation.Duration : 0));
		}
	}

	IEnumerator _delayHide(float delay)
	{
		yield return new WaitForSeconds(delay);
		Hide();
	}
}
