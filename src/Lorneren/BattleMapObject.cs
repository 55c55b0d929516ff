/*
 * Keeps the object registered with the battle stage's background manager while it is enabled, and
 * moves it by offsets scaled by its speed.
 */
using UnityEngine;

namespace Lorneren
{
    public class BattleMapObject : MonoBehaviour
    {
        /// <summary>
        /// Filled on the first read of cachedTransform.
        /// </summary>
        protected Transform m_cachedTransform;

        /// <summary>
        /// Multiplier used by Translate; 1 leaves offsets unchanged.
        /// </summary>
        public float speed = 1.0f;

        public Transform cachedTransform
        {
            get
            {
                if(m_cachedTransform == null)
                {
                    m_cachedTransform = transform;
                }
                return m_cachedTransform;
            }
        }

        void Start()
        {
            // Unity runs OnEnable before Start, so on first activation both methods register the
            // object.
            if(BattleStage.HasInstance)
            {
                BattleStage.Instance.BGManager.RegisterMapObject(this);
            }
        }

        void OnEnable()
        {
            if (BattleStage.HasInstance)
            {
                BattleStage.Instance.BGManager.RegisterMapObject(this);
            }
        }

        void OnDisable()
        {
            if (BattleStage.HasInstance)
            {
                BattleStage.Instance.BGManager.UnregisterMapObject(this);
            }
        }

        void OnDestroy()
        {
            if (BattleStage.HasInstance)
            {
                BattleStage.Instance.BGManager.UnregisterMapObject(this);
            }
        }

        /// <summary>
        /// Moves in local space; with speed 0.5, (2,0,0) becomes a one-unit step.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            cachedTransform.Translate(translation * speed);
        }
    }
}
