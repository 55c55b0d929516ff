/*
 * Queues items and plays them one at a time in a single coroutine. Each item shows its icon and
 * name and plays a sound. It then rises by moveDistance over showTime seconds, is put back in
 * place and is hidden before the next item starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows important items gained in battle one after another: the item's icon and name rise over the
/// field for showTime seconds each.
/// </summary>
public class GainEffectManager : UI_Singleton<GainEffectManager>
{
	public GameObject m_effectObject;
	public UISprite m_iconSprite;
	public UILabel m_nameLabel;
	public float showTime = 1.5f;
	public float moveDistance = 60f;

	Queue<ItemData> m_queue = new Queue<ItemData>();
	Coroutine m_showCoroutine;

	public void Show(ItemData itemData)
	{
		if (itemData == null)
		{
			return;
		}

		m_queue.Enqueue(itemData);
		// Only one coroutine runs at a time. Items added while it plays join the queue and are
		// shown in the order they arrived.
		if (m_showCoroutine == null)
		{
			m_showCoroutine = StartCoroutine(_Show());
		}
	}

	IEnumerator _Show()
	{
		while (0 < m_queue.Count)
		{
			ItemData itemData = m_queue.Dequeue();

			if (m_iconSprite)
			{
				Util.SetUISpriteFileName(m_iconSprite, itemData.IconFileName);
			}
			if (m_nameLabel)
			{
				m_nameLabel.text = itemData.name;
			}
			if (m_effectObject)
			{
				m_effectObject.SetActive(true);
			}
			SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "get");

			// Each item starts from the position the object has at that moment.
			Vector3 startPos = m_effectObject ? m_effectObject.transform.localPosition : Vector3.zero;
			float timer = 0f;
			while (timer < showTime)
			{
				timer += Time.deltaTime;
				if (m_effectObject)
				{
					// Clamp01 limits the rise to moveDistance. With the defaults, the object is 30
					// up at 0.75 seconds and 60 up at the end.
					m_effectObject.transform.localPosition = startPos + new Vector3(0f, moveDistance * Mathf.Clamp01(timer / showTime), 0f);
				}
				yield return null;
			}

			if (m_effectObject)
			{
				// The position is reset before hiding, so the next item starts from the same spot.
				m_effectObject.transform.localPosition = startPos;
				m_effectObject.SetActive(false);
			}
		}

		// Cleared when the queue runs empty, so the next Show starts a new coroutine.
		m_showCoroutine = null;
	}
}
