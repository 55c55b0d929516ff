/*
 * Plays emoticon Spine animations for the local player and the opponent, each with a sound, and
 * opens or closes the emoticon panels. Start registers a callback on EmoticonManager so that
 * received emoticons go to ShowEnemyEmoticon. Both show methods pick a skeleton by data.id - 1,
 * queue start and then a looping idle, and a coroutine switches to end after two seconds. Only the
 * local side tracks status: it is Show while playing and returns to Wait once the end animation
 * completes.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine;
using Spine.Unity;

public class EmoticonUI : UI_Singleton<EmoticonUI>
{
	public enum Status
	{
		Show,
		Wait
	}

	public GameObject m_thumbnailObject;
	public GameObject m_contentObject;

    public SkeletonAnimation[] m_mySpines;
    public SkeletonAnimation[] m_enemySpines;
	private bool isInit = false;

	public Status status = Status.Wait;

	private SkeletonAnimation m_selectMySpine;

	private void Start()
	{
		// The flag limits the callback assignment to one time per instance; the assignment
		// replaces any callback already on the manager.
		if (isInit == false) {
			isInit = true;
			EmoticonManager.Instance.OnReceiveCallback = (data) => { 
				Debug.LogWarning("Set Emoticon Manager Callback");
				ShowEnemyEmoticon(data); 
			};    
		}
	}

	public void ShowEnemyEmoticon(EmoticonData data)
	{
		if (data != null) {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, data.IconFileName, false);

			// Emoticon ids are 1-based: id 1 selects m_enemySpines[0], and an id of 0 or above the
			// array length throws.
			SkeletonAnimation m_enemySpine = m_enemySpines[data.id - 1];
			if (m_enemySpine != null) {
				m_enemySpine.gameObject.SetActive(true);
				m_enemySpine.Initialize(true);
				// Track 0 plays start once, then idle loops with no delay until the coroutine sets
				// end.
				m_enemySpine.state.SetAnimation(0, "start", false);
				m_enemySpine.state.AddAnimation(0, "idle", true, 0.0f);
				StartCoroutine(ShowEmoticonAnimationEnd(m_enemySpine));
			}

		}
	}

	public void ShowMyEmoticon(EmoticonData data)
	{
		if (data != null) {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, data.IconFileName, false);

			status = Status.Show;
			m_selectMySpine = m_mySpines[data.id - 1];

			if (m_selectMySpine != null) {
				m_selectMySpine.gameObject.SetActive(true);
				m_selectMySpine.Initialize(true);
				// Complete events drive State_End, which sets status back to Wait when the
				// completed entry is end.
				m_selectMySpine.state.Complete += State_End;
				m_selectMySpine.state.SetAnimation(0, "start", false);
				m_selectMySpine.state.AddAnimation(0, "idle", true, 0.0f);
				StartCoroutine(ShowEmoticonAnimationEnd(m_selectMySpine));
			}
		}
	}

	private IEnumerator ShowEmoticonAnimationEnd(SkeletonAnimation spine)
	{
		// Two seconds after the show call, end replaces whatever is on track 0, cutting off idle.
		yield return new WaitForSeconds(2f);

		if (spine != null)
			spine.state.SetAnimation(0, "end", false);
	}

	private void State_End(TrackEntry trackEntry)
	{
		if (trackEntry.ToString().Equals("end")) {
			status = Status.Wait;
		}
	}

	// 활성화
	public void Show()
	{
		if (m_thumbnailObject != null)
			m_thumbnailObject.SetActive(true);
	}

	// 비활성화
	public void Hide()
	{
		if (m_thumbnailObject != null)
			m_thumbnailObject.SetActive(false);

        if (m_contentObject != null)
            m_contentObject.SetActive(false);
    }

	/// <summary>
	/// Flips only the content panel; Hide closes both panels, while Show opens only the thumbnail.
	/// </summary>
	public void ToggleContent()
	{
		if(m_contentObject != null)
			m_contentObject.SetActive(!m_contentObject.activeSelf);
	}

	public void onClick()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
		ToggleContent();
	}

}
