/*
 * Base behaviour for battle objects: it holds a camp, a facing direction and a Spine model, plus a
 * scaled front layer, an HP text, a shadow and a run particle, and keeps them placed each frame.
 * SetModel swaps the model, creates the helper objects once and reuses them, and reads objectSize,
 * which the size getters and _UpdateZPos depend on. Update goes through _Update, which does
 * nothing unless SetActive(true) was called and the object is not paused; it then steps the FSM
 * and derives z from y. ShowObject and HideObject switch activity and send idle or hide messages
 * to the FSM. Effects are kept per key, so showing the same key again returns the stored effect.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using CytaVan;

namespace Lorneren {
    public class TObject : baseObject {
        public enum ObjectType {
            Unit = 0,
        }
        /// <summary>
        /// Camp stays None until SetCampType is called.
        /// </summary>
        public enum CampType {
            Player = 0,
            Enemy,
            None,
        }
        public enum MoveDir {
            Left = 0,
            Right,
        }
        protected ObjectType m_objType = ObjectType.Unit;
        public ObjectType objType {
            get { return m_objType; }
        }
        /// <summary>
        /// SetDefaultMoveDir treats any camp other than Player, None included, as facing left.
        /// </summary>
        protected CampType m_currentCamp = CampType.None;
        public CampType currentCamp {
            get { return m_currentCamp; }
        }

        protected MoveDir m_currentMoveDir;
        public MoveDir currentMoveDir {
            get { return m_currentMoveDir; }
            // Right leaves the skeleton unflipped and Left flips it, so the model art faces right
            // by default. The run particle then moves to the trailing edge: when facing left it
            // goes to rightXPos and is turned 90 degrees about Y, and when facing right it goes to
            // leftXPos at -90 degrees. Only the world x of the particle changes.
            set {
                m_currentMoveDir = value;
                if (m_currentMoveDir == MoveDir.Right) {
                    isFilpX = false;
                }
                else {
                    isFilpX = true;
                }

                if (runParticle != null) {
                    Vector3 pos = runParticle.transform.position;
                    if (currentMoveDir == MoveDir.Left) {
                        pos.x = rightXPos;
                        runParticle.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
                    }
                    else {
                        pos.x = leftXPos;
                        runParticle.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                    }
                    runParticle.transform.position = pos;
                }
            }
        }
        /// <summary>
        /// Player faces right; Enemy and None face left.
        /// </summary>
        public void SetDefaultMoveDir() {
            if (currentCamp == CampType.Player) {
                currentMoveDir = MoveDir.Right;
            }
            else {
                currentMoveDir = MoveDir.Left;
            }
        }
        public void SetCampType(CampType campType) {
            m_currentCamp = campType;
        }
        /// <summary>
        /// With no model the getter returns false and the setter is ignored.
        /// </summary>
        public bool isFilpX {
            get {
                if (modelSkeleton != null) {
                    return modelSkeleton.Skeleton.FlipX;
                }
                return false;
            }
            set {
                if (modelSkeleton != null) {
                    modelSkeleton.Skeleton.FlipX = value;
                }
            }
        }
        protected string _skinName;
        protected string _modelName;
        protected bool _isAlive = true;
        public bool isAlive {
            get { return _isAlive; }
        }
        public Spine.Unity.SkeletonAnimation modelSkeleton { get; protected set; }
        public Spine.Unity.SkeletonAnimation frontModelSkeleton { get; protected set; }
        public Transform modelTransform { get; protected set; }

        public event System.Action OnChangeModel;

        public Transform modelShadow { get; protected set; }
        public tk2dTextMesh hpText;
        public ParticleSystem runParticle;
        /// <summary>
        /// The gauge's visibility is the active state of the hpText GameObject, and it reads false
        /// when there is no hpText.
        /// </summary>
        public bool isOnHPGauge {
            get {
                if (hpText != null) {
                    return hpText.gameObject.activeSelf;
                }
                return false;
            }
            set {
                if (hpText != null) {
                    hpText.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// A null model is ignored and nothing changes. Otherwise the previous model's GameObject
        /// is destroyed at once, and the new model is parented under this object at the origin with
        /// unit scale.
        /// </summary>
        public virtual void SetModel(Spine.Unity.SkeletonAnimation model, string modelName, string skin) {
            if (model == null) {
                return;
            }
            if (modelSkeleton != null) {
                DestroyImmediate(modelSkeleton.gameObject);
            }
            _modelName = modelName;
            _skinName = skin;

            modelSkeleton = model;
            // The skin name has to be set before Initialize(true) so that the rebuilt skeleton
            // starts with that skin.
            modelSkeleton.initialSkinName = skin;
            modelSkeleton.Initialize(true);
            var renderer = modelSkeleton.GetComponent<Renderer>();
            renderer.sortingLayerName = "BattleObject";
            renderer.sortingOrder = 0;

            modelTransform = model.transform;
            modelTransform.parent = cachedTransform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = Vector3.one;


            // The front layer is created once, at 0.48 scale, and reused on later model changes.
            // Its sorting order of -3 draws it behind the main model, which has order 0.
            if (frontModelSkeleton == null) {
                var frontModel = new GameObject();
                frontModel.transform.parent = cachedTransform;
                frontModel.transform.localPosition = Vector3.zero;
                frontModel.transform.localScale = Vector3.one * 0.48f;
                frontModelSkeleton = frontModel.AddComponent<Spine.Unity.SkeletonAnimation>();
                renderer = frontModelSkeleton.GetComponent<Renderer>();
                renderer.sortingLayerName = "BattleObject";
                renderer.sortingOrder = -3;
            }


            // The path comes from the model name: for modelName "X" the asset is
            // "DragonFront/X_front/skeleton_SkeletonData", and skin "S" becomes the front skin
            // "S_front".
            frontModelSkeleton.skeletonDataAsset = ResourcesManager.LoadAsset<Spine.Unity.SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("DragonFront/{0}_front/skeleton_SkeletonData", modelName));
            // The front asset is optional; if it does not load, the front layer is cleared so the
            // previous model's front is not kept.
            if (frontModelSkeleton.skeletonDataAsset) {
                frontModelSkeleton.initialSkinName = string.Format("{0}_front", skin);
                frontModelSkeleton.Initialize(true);
                frontModelSkeleton.state.SetAnimation(0, "idle", true);
            }
            else {
                frontModelSkeleton.Initialize(true);
            }


            // objectSize comes from the model's TObjectSize component. When it is null, the size
            // getters fall back to raw transform values.
            objectSize = model.GetComponent<TObjectSize>();
            // The HP text is created only once. If the loaded object has no tk2dTextMesh, it is
            // destroyed and hpText stays null, so the next SetModel tries again.
            if (hpText == null) {
                var hpTextPrefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "DD/Battle/DebugHP");
                var hpTextObj = hpTextPrefab != null ? Instantiate(hpTextPrefab) : new GameObject("DebugHP");
                hpText = hpTextObj.GetComponent<tk2dTextMesh>();
                if (hpText == null) {
                    Destroy(hpTextObj);
                }
                else {
                    hpText.transform.parent = cachedTransform;
                    // The text sits 0.08 above the model's TopTransform, or above the root when
                    // there is no top transform.
                    Vector3 hpTextPos = objectSize.TopTransform != null ? objectSize.TopTransform.position : cachedTransform.position;
                    hpTextPos.y += 0.08f;
                    hpText.transform.position = hpTextPos;
                    hpText.transform.localScale = Vector3.one;
                }
            }
            else {
                Vector3 hpTextPos = objectSize.TopTransform != null ? objectSize.TopTransform.position : cachedTransform.position;
                hpTextPos.y += 0.08f;
                hpText.transform.position = hpTextPos;
                hpText.transform.localScale = Vector3.one;
            }

            if (modelShadow == null) {
                var shadowPrefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "DD/Battle/shadow");
                var shadowObj = shadowPrefab != null ? Instantiate(shadowPrefab) : new GameObject("Shadow");
                modelShadow = shadowObj.transform;
                modelShadow.parent = cachedTransform;
                modelShadow.localPosition = Vector3.zero;
                // A width of 0.4 gives a scale of 0.98. For width 0.8, x is 1.96 and y is 1 + 0.96
                // * 0.3 = 1.288, so y grows by 30% of what x grows.
                float shadowScale = (objectSize.width / 0.4f) * 0.98f;
                modelShadow.localScale = new Vector3(shadowScale, 1 + ((shadowScale - 1) * 0.3f), 1);
            }
            else {
                modelShadow.localPosition = Vector3.zero;
                float shadowScale = (objectSize.width / 0.4f) * 0.98f;
                modelShadow.localScale = new Vector3(shadowScale, 1 + ((shadowScale - 1) * 0.3f), 1);
            }

            // The run particle is created once and given a rotation for the current direction.
            // Unlike the currentMoveDir setter, this does not move it to an edge.
            if (runParticle == null) {
                var particlePrefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "DD/Battle/run_effect");
                var particleObj = particlePrefab != null ? Instantiate(particlePrefab) : new GameObject("run_effect");
                runParticle = particleObj.GetComponent<ParticleSystem>();
                if (runParticle == null) {
                    Destroy(particleObj);
                }
                else {
                    runParticle.transform.parent = cachedTransform;
                    runParticle.transform.localPosition = Vector3.zero;
                    if (currentMoveDir == MoveDir.Left) {
                        runParticle.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
                    }
                    else {
                        runParticle.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                    }
                }
            }

            // Subscribers are notified only after the model, front layer, HP text, shadow and
            // particle have all been updated.
            if (OnChangeModel != null) {
                OnChangeModel();
            }
        }

        /// <summary>
        /// Only the main skeleton's skin changes; the front layer keeps its "_front" skin.
        /// </summary>
        public void SetSkin(string skin) {
            if (modelSkeleton == null) {
                return;
            }
            modelSkeleton.skeleton.SetSkin(skin);
        }

        protected Transform m_cachedTransform;
        /// <summary>
        /// The transform is fetched once and then served from m_cachedTransform.
        /// </summary>
        public Transform cachedTransform {
            get {
                if (m_cachedTransform == null) {
                    m_cachedTransform = transform;
                }
                return m_cachedTransform;
            }
        }
        public TObjectData objectData { get; protected set; }
        public TObjectSize objectSize { get; protected set; }

        /// 모델의 컬러 변경
        public void SetModelColor(Color color) {
            modelSkeleton.skeleton.R = color.r;
            modelSkeleton.skeleton.G = color.g;
            modelSkeleton.skeleton.B = color.b;
            modelSkeleton.skeleton.A = color.a;
        }

        /// <summary>
        /// All arguments default to 1, so a call with no arguments resets the tint to opaque white.
        /// </summary>
        public void SetModelColor(float r = 1, float g = 1, float b = 1, float a = 1) {
            modelSkeleton.skeleton.R = r;
            modelSkeleton.skeleton.G = g;
            modelSkeleton.skeleton.B = b;
            modelSkeleton.skeleton.A = a;
        }

        Coroutine m_colorChangeCoroutine;

        /// <summary>
        /// Only one temporary tint runs at a time. A new call stops the running coroutine before
        /// its restore step, and the new coroutine restores white after its own time.
        /// </summary>
        public void TemporaryColorChange(float time, float r = 1, float g = 1, float b = 1, float a = 1) {
            if (m_colorChangeCoroutine != null) {
                StopCoroutine(m_colorChangeCoroutine);
            }

            m_colorChangeCoroutine = StartCoroutine(_TemporaryColorChange(time, r, g, b, a));

        }


        /// <summary>
        /// Stopping leaves the current tint on the model; nothing resets it to white.
        /// </summary>
        public void StopTemporaryColorChange() {
            if (m_colorChangeCoroutine != null) {
                StopCoroutine(m_colorChangeCoroutine);
            }

            m_colorChangeCoroutine = null;
        }

        /// <summary>
        /// After the wait the tint goes back to opaque white, not to whatever color was set before.
        /// </summary>
        IEnumerator _TemporaryColorChange(float time, float r = 1, float g = 1, float b = 1, float a = 1) {
            SetModelColor(r, g, b, a);

            yield return new WaitForSeconds(time);

            SetModelColor();
        }

        /// <summary>
        /// Reads zero when there is no model transform, and the setter is ignored.
        /// </summary>
        public Vector3 modelScale {
            get {
                if (modelTransform != null) {
                    return modelTransform.localScale;
                }
                return Vector3.zero;
            }
            set {
                if (modelTransform != null) {
                    modelTransform.localScale = value;
                }
            }
        }
        /// <summary>
        /// Multiplies by the absolute x scale, so a model flipped with a negative scale still has a
        /// positive width. Without objectSize it returns the raw x scale.
        /// </summary>
        public float modelWidth {
            get {
                if (objectSize == null) {
                    return modelScale.x;
                }
                return objectSize.width * Mathf.Abs(modelScale.x);
            }
        }
        public float modelHeight {
            get {
                if (objectSize == null) {
                    return modelScale.y;
                }
                return objectSize.height * Mathf.Abs(modelScale.y);
            }
        }
        /// <summary>
        /// For example, with root x = 2, leftXSize = 0.5 and scale x = -2, the result is 2 - 0.5 *
        /// 2 = 1.
        /// </summary>
        public float leftXPos {
            get {
                if (objectSize == null) {
                    return cachedTransform.position.x;
                }
                return cachedTransform.position.x - (objectSize.leftXSize * Mathf.Abs(modelScale.x));
            }
        }
        public float rightXPos {
            get {
                if (objectSize == null) {
                    return cachedTransform.position.x;
                }
                return cachedTransform.position.x + (objectSize.rightXSize * Mathf.Abs(modelScale.x));
            }
        }
        /// <summary>
        /// The center offset is scaled by the absolute scale on each axis, and z is kept from the
        /// root.
        /// </summary>
        public Vector3 centerPos {
            get {
                if (objectSize == null) {
                    return cachedTransform.position;
                }
                return new Vector3(cachedTransform.position.x + (objectSize.centerPos.x * Mathf.Abs(modelScale.x)),
                    cachedTransform.position.y + (objectSize.centerPos.y * Mathf.Abs(modelScale.y)), cachedTransform.position.z);
            }
        }
        void Awake() {
            _Init();
        }
        /// <summary>
        /// Runs from Awake so subclasses can set themselves up before any other call.
        /// </summary>
        protected virtual void _Init() { }
        /// <summary>
        /// Setting enabled to false also stops Unity from calling Update on this object.
        /// </summary>
        public virtual void SetActive(bool active) {
            m_isActive = active;
            enabled = active;
        }
        public virtual void SetPause(bool pause) {
            if (m_isPause != pause) {
                m_isPause = pause;
            }
        }
        /// <summary>
        /// The object is activated before the idle message is sent, and the model's local offset is
        /// reset so nothing left over from earlier movement carries into the new position.
        /// </summary>
        public virtual void ShowObject(Vector3 position) {
            cachedTransform.position = position;
            if (modelTransform != null) {
                modelTransform.localPosition = Vector3.zero;
            }
            SetActive(true);
            CFSM.SendFSMMessage(this, FSM_INPUT.FSM_INPUT_ID_IDLE);
        }
        /// <summary>
        /// The hide message is sent while the object is still active. The object is then parked far
        /// off screen at (9999, 9999) and deactivated.
        /// </summary>
        public virtual void HideObject() {
            CFSM.SendFSMMessage(this, FSM_INPUT.FSM_INPUT_ID_HIDE);
            HideRunEffect();
            cachedTransform.position = new Vector3(9999, 9999, 0);
            SetActive(false);
        }

        /// <summary>
        /// The release hook runs while the old objectData is still assigned; the new data is stored
        /// first and then the initialize hook runs.
        /// </summary>
        public void SetObjectData(TObjectData objectData) {
            _ReleaseObjectData();
            this.objectData = objectData;
            _initializeObjectData();
        }
        public virtual void _ReleaseObjectData() { }
        public virtual void _initializeObjectData() {
        }

        public virtual void Update() {
            _Update();
        }
        /// <summary>
        /// Returns false when inactive or paused so that overrides can skip their own work. m_fsm
        /// has to be assigned before the object is activated.
        /// </summary>
        protected virtual bool _Update() {
            if (!m_isActive || m_isPause) {
                return false;
            }
            m_fsm.Update();
            _UpdateZPos();
            return true;
        }
        /// <summary>
        /// z equals y, so depth order follows vertical screen position.
        /// </summary>
        protected virtual void _UpdateZPos() {
            var pos = cachedTransform.position;
            pos.z = pos.y;
            cachedTransform.position = pos;

            // The HP text follows the model top every frame, which needs objectSize to be set.
            if (hpText != null) {
                Vector3 hpTextPos = objectSize.TopTransform != null ? objectSize.TopTransform.position : cachedTransform.position;
                hpTextPos.y += 0.08f;
                hpText.transform.position = hpTextPos;
            }

            // The shadow keeps its own x but takes the root's y and z, since pos now holds the
            // root position with the new z.
            if (modelShadow != null) {
                pos.x = modelShadow.position.x;
                modelShadow.position = pos;
            }
        }

        protected CFSM m_fsm;
        public CFSM fsm {
            get { return m_fsm; }
        }

        protected CFSMMsg m_currFSMMsg = new CFSMMsg();
        public CFSMMsg currFSMMsg {
            get { return m_currFSMMsg; }
            set { m_currFSMMsg = value; }
        }

        /// <summary>
        /// Reports HIDE when there is no FSM. The setter writes the state ID directly, without
        /// going through FSM messages.
        /// </summary>
        public FSM_STATE currentState {
            get {
                if (m_fsm != null) {
                    return m_fsm.currStateID;
                }
                return FSM_STATE.FSM_STATE_ID_HIDE;
            }
            set {
                if (m_fsm != null) {
                    m_fsm.currStateID = value;
                }
            }
        }

        /// <summary>
        /// Reports STATE_STEP_END when there is no FSM or no current state.
        /// </summary>
        public STATE_STEP currentStateStep {
            get {
                if (m_fsm != null && m_fsm.currState != null) {
                    return m_fsm.currState.stateStepID;
                }
                return STATE_STEP.STATE_STEP_END;
            }
        }

        /// <summary>
        /// The message is queued in the FSM and is dropped when there is no FSM.
        /// </summary>
        public virtual void PushFSMMsg(CFSMMsg msg) {
            if (fsm != null) {
                fsm.AddFSMMsg(msg);
            }
        }



        #region 이펙트 관련 함수

        /// <summary>
        /// Holds at most one effect per type key.
        /// </summary>
        protected Dictionary<string, EffectObject> m_effectDic = new Dictionary<string, EffectObject>();

        public EffectObject GetEffectObject(string effectType) {
            EffectObject effect = null;
            if (m_effectDic.ContainsKey(effectType)) {
                effect = m_effectDic[effectType];
            }
            return effect;
        }

        /// <summary>
        /// The first call for a key takes an effect from the pool and sets isAutoDestory to false,
        /// so the effect lasts until HideEffectObject. Later calls return the stored effect and
        /// ignore parent, position and callback.
        /// </summary>
        public EffectObject ShowEffectObject(string effectType, Transform parent, Vector3 position, System.Action endCallback = null) {
            EffectObject effect = null;
            if (!m_effectDic.ContainsKey(effectType)) {
                effect = Singleton<EffectObjectPool>.Instance.ShowObject_LocalPosition(effectType, parent, position, endCallback: endCallback);
                effect.isAutoDestory = false;
                m_effectDic.Add(effectType, effect);
            }
            else {
                effect = m_effectDic[effectType];
            }
            return effect;
        }

        /// <summary>
        /// An empty key, the default, hides every stored effect and clears the map. Any other key
        /// hides and removes only that entry, and an unknown key does nothing.
        /// </summary>
        public void HideEffectObject(string effectType = "") {
            if (effectType == string.Empty) {
                foreach (KeyValuePair<string, EffectObject> item in m_effectDic) {
                    if (item.Value != null) {
                        item.Value.HideObject();
                    }
                }
                m_effectDic.Clear();
            }
            else {
                if (m_effectDic.ContainsKey(effectType)) {
                    if (m_effectDic[effectType] != null) {
                        m_effectDic[effectType].HideObject();
                    }
                    m_effectDic.Remove(effectType);
                }
            }
        }
        #endregion

        public void PlayRunEffect() {
            if (runParticle != null) {
                runParticle.Play();
            }
        }

        /// <summary>
        /// Stopping and then clearing removes particles that were already emitted, not just new
        /// emission.
        /// </summary>
        public void HideRunEffect() {
            if (runParticle != null) {

                runParticle.Stop();
                runParticle.Clear();
                runParticle.IsAlive();
            }
        }
    }
    /// <summary>
    /// Links a collider object back to its TObject through Owner, which SetOwner assigns.
    /// </summary>
    public class TObjectColliderChecker : MonoBehaviour {

        public TObject Owner;

        public void SetOwner(TObject owner) {
            Owner = owner;
        }

        void OnTriggerEnter2D(Collider2D collision) {

        }
    }
}
