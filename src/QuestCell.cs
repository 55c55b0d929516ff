/*
 * Shows one quest's monster icon, description and gold reward, and can later play a delayed result
 * effect. ShowEffect stores a callback and schedules _showEffect by name. That method picks the
 * success or fail skin and plays the effect once. It calls the stored callback when the animation
 * completes and, for a successful quest, starts a gold effect for this cell's index on each
 * animation event.
 */
using UnityEngine;

public class QuestCell : RHMonoBehaviour {

    public UISprite m_monsterIconSprite;
    public UILabel m_descLabel;
    public UILabel m_rewardLabel;

    public Spine.Unity.SkeletonAnimation m_effectSpine;

    public int index = 0;
    Quest m_quest;

    System.Action m_finishedCallback;

    public void Show(Quest quest)
    {
        m_quest = quest;
        if (quest)
        {
            MonsterData data = MonsterTable.GetData(quest.monsterId);
            if (data)
            {
                if (m_monsterIconSprite)
                {
                    m_monsterIconSprite.spriteName = data.IconFileName;
                }
                if (m_descLabel)
                {
                    // The icon and description need the monster to exist in MonsterTable. The
                    // reward line is set even when it does not.
                    m_descLabel.text = string.Format(LangPack.Get("QuestDesc_1"),data.name, quest.count);
                }
            }
            if (m_rewardLabel)
            {
                m_rewardLabel.text = string.Format(LangPack.Get("QuestDesc_2"),quest.rewardGold);
            }
        }
    }

    public void ShowEffect(System.Action finishedCallback, float delay)
    {
        m_finishedCallback= finishedCallback;
        // Invoke finds _showEffect by this name string, so renaming the method stops the effect.
        Invoke("_showEffect", delay);
    }

    void _showEffect()
    {
        if (IsInvoking("_showEffect"))
            CancelInvoke("_showEffect");
        if (m_quest)
        {
            if (m_effectSpine)
            {
                m_effectSpine.gameObject.SetActive(true);
                m_effectSpine.initialSkinName = m_quest.success ? "success" : "fail";
                m_effectSpine.Initialize(true);
                m_effectSpine.state.SetAnimation(0, "animation", false);
                m_effectSpine.state.Complete += delegate (Spine.TrackEntry trackEntry) {
                    if (m_finishedCallback != null)
                        m_finishedCallback();
                };
                m_effectSpine.state.Event += delegate (Spine.TrackEntry trackEntry, Spine.Event e) {
                    if (m_quest.success)
                    {
                        // For the gold effect amount, rewards above 50 are halved and the result
                        // is capped at 100. For example, 40 stays 40, 120 gives 60, and 300 gives
                        // 150, which is capped to 100.
                        UI_Singleton<QuestEffectManager>.Instance.Play(index, Mathf.Min(100, m_quest.rewardGold > 50? (int)(m_quest.rewardGold * 0.5f): m_quest.rewardGold));
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "get_gold");
                    }
                };
            }
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, m_quest.success ? "get" : "btn_fail");
        }
    }
}
