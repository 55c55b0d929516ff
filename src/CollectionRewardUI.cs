/*
 * Drives one reward marker's Spine animation from a DragonCollect record. Show picks off, on or
 * complete for the reward at this marker's Enchant level and loops the animation whose name is the
 * enum value's text. When an effect spine is set, ShowEffect holds the state at CompleteAnimation
 * while the one-shot effect plays. It then sets complete and runs the caller's callback.
 */
using UnityEngine;
using Spine.Unity;

public class CollectionRewardUI : MonoBehaviour {
    public enum Animation
    {
        off,
        on,
        complete,
        CompleteAnimation,
    }

    public SkeletonAnimation m_spine;
    public SkeletonAnimation m_effectSpine;

    public int Enchant;

    private DragonCollect m_dragonColect;

    private CollectionRewardUI.Animation m_animation;
    public CollectionRewardUI.Animation animation
    {
        get
        {
            return m_animation;
        }
    }

    public void Show(DragonCollect dragonColect)
    {
        bool isComplete = false;
        m_animation= CollectionRewardUI.Animation.off;
        // If the record converts to false, the state stays off.
        if((bool)dragonColect)
        {
            isComplete = dragonColect.isCompleteReward(Enchant);
            // Example: with Enchant 4 and a dragon at level 10 whose reward 4 is unclaimed, the
            // state is on. Once 4 is listed as claimed, the state is complete, whatever the
            // dragon's level.
            if (Enchant <= dragonColect.Enchant && !isComplete)
            {
                m_animation = CollectionRewardUI.Animation.on;
            }
            else if(isComplete)
            {
                m_animation = CollectionRewardUI.Animation.complete;
            }
        }

        if(m_spine)
        {
            m_spine.Initialize(true);
            // Track 0 loops the clip named after the state, such as "on" or "complete".
            m_spine.state.SetAnimation(0, m_animation.ToString(), true);
        }
    }

    public void SetDepth(int depth)
    {
        Util.SetSpineDepth(m_spine, depth);
        // The effect spine draws one depth above the base spine so it layers on top.
        Util.SetSpineDepth(m_effectSpine, depth+1);
    }

    public void ShowEffect(System.Action finishedCallback)
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "event_effect");
        if(m_effectSpine)
        {
            m_animation = Animation.CompleteAnimation;
            m_effectSpine.gameObject.SetActive(true);
            m_effectSpine.Initialize(true);
            m_effectSpine.state.SetAnimation(0, "animation", false);

            // The callback runs when the non-looping effect track reaches its end, not when
            // ShowEffect returns.
            m_effectSpine.state.Complete += delegate
            {
                m_animation = Animation.complete;
                if(null != finishedCallback)
                {
                    finishedCallback();
                }
            };
        }
    }
}
