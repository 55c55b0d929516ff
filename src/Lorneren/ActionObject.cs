using UnityEngine;
using System;

namespace Lorneren
{
    /// <summary>
    /// Base of a skill's action object (thrown weapons, meteors, mines, effects). A unit keeps one per
    /// skill key; StartAction runs it for one use of the skill and EndAction reports back to the caller.
    /// </summary>
    public class ActionObject : MonoBehaviour
    {
        public string key;
        public BattleAction battleAction = new BattleAction();

        protected Transform m_cachedTransform;
        public Transform cachedTransform
        {
            get
            {
                if (m_cachedTransform == null)
                {
                    m_cachedTransform = transform;
                }
                return m_cachedTransform;
            }
        }

        protected bool m_isPause = false;
        private Action m_callBack;

        /// <summary>
        /// Loads the prefab "DD/ActionObject/{key}" under the battle stage; null when there is none.
        /// </summary>
        public static ActionObject CreateObject(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, string.Format("DD/ActionObject/{0}", key));
            if (prefab == null)
            {
                return null;
            }

            GameObject obj = Instantiate(prefab);
            obj.name = key;
            ActionObject actionObject = obj.GetComponent<ActionObject>();
            if (actionObject == null)
            {
                Destroy(obj);
                return null;
            }

            if (BattleStage.HasInstance)
            {
                actionObject.cachedTransform.parent = BattleStage.Instance.Stage;
            }
            actionObject.cachedTransform.localPosition = Vector3.zero;
            actionObject.cachedTransform.localScale = Vector3.one;
            actionObject.key = key;
            actionObject.Init();
            return actionObject;
        }

        public virtual void Init()
        {
        }

        /// <summary>
        /// The action is copied, so the caster may start its next action while this one still runs.
        /// </summary>
        public virtual void StartAction(BattleAction action, Action callBack)
        {
            battleAction = action.Clone(action);
            battleAction.campType = action.campType;
            battleAction.hitTime = action.hitTime;
            battleAction.currentHit = 0;
            m_callBack = callBack;
        }

        /// <summary>
        /// One hit of the action, as one of hitCount parts: the damage of the whole action is shared
        /// among the hits (BattleUnit.Damage), so the last one takes the rest.
        /// </summary>
        public void Hit(int hitCount)
        {
            if (battleAction == null || battleAction.caster == null)
            {
                return;
            }

            battleAction.hitCount = hitCount;
            battleAction.currentHit++;
            battleAction.ApplyAction(battleAction.skill == null ? battleAction.caster.targetUnits : null);
        }

        public virtual void SetPause(bool isPause)
        {
            m_isPause = isPause;
        }

        public virtual void EndAction()
        {
            Action callBack = m_callBack;
            m_callBack = null;
            if (callBack != null)
            {
                callBack();
            }
        }

        public virtual void HideObject()
        {
        }

        public virtual void DestoryObject()
        {
            HideObject();
            Destroy(gameObject);
        }
    }
}
