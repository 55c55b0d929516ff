/*
 * Runs one combatant on the battle stage. It binds a Unit's data and Spine model to a scene
 * object, chooses and times attacks or skills, and resolves damage, healing, evasion and status
 * effects with the matching effects, labels and sounds. ShowObject sets camp, model, data and
 * formation before the unit appears. SetNewAction, SearchTargetUnit and CheckActionTarget fill
 * currentAction and targetUnits, which attackPosition, StartHitAction and Damage then read.
 * Outside PVP, hit results come from stats and random rolls; in PVP, actions come from a queue of
 * recorded commands and HP changes arrive through the PVP hit commands. Player units outside PVP
 * poll their HP for potions, tired units try food, and both states share one head icon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using System.Linq;
using System.Text;

namespace Lorneren
{
    public class BattleUnit : TObject
    {
        /// <summary>
        /// Raised by ActionStart only when SetNewAction prepares a new action, not when an action
        /// is already running.
        /// </summary>
        public event Action OnActionStart;
        /// <summary>
        /// Raised last in ActionEnd, after the gauge is refilled and the targets are cleared.
        /// </summary>
        public event Action OnActionEnd;
        /// <summary>
        /// Raised at the end of every integer Damage call, after HP, labels and the hit message are
        /// handled.
        /// </summary>
        public event Action OnDamage;
        public event Action OnHide;
        public event Action OnFlyStart;
        public event Action OnFlyEnd;

        /// <summary>
        /// Raised once per frame from _Update, only when the stage is not paused and the base
        /// update returned true.
        /// </summary>
        public event Action OnUpdate;

        /// <summary>
        /// Raised only outside PVP and only on the first hit of an action, so a multi-hit skill
        /// fires it once per target.
        /// </summary>
        public event Action OnHit;
        /// <summary>
        /// Current targets. Index 0 is the primary target read by targetUnit and attackPosition.
        /// SearchTargetUnit replaces the whole list, and ActionEnd and _InitData clear it.
        /// </summary>
        public List<BattleUnit> targetUnits = new List<BattleUnit>();

        /// <summary>
        /// A single reusable action record. SetNewAction overwrites its fields for each new action
        /// instead of creating a new one, and progress End marks the unit as idle.
        /// </summary>
        public BattleAction currentAction = new BattleAction();

        /// <summary>
        /// Real time at which the latest damage or recovery label is scheduled to appear. Damage
        /// and Recovery read it to keep labels at least 0.2 s apart.
        /// </summary>
        private float m_lastDamageShowTime = 0f;

        public EKUnitStatusMessage statusMessage;
        public BattleSoulIcon soulIcon;
        public Transform skillMessageTransform;

        public ActionObject actionObject;
        /// <summary>
        /// Stand point for skills, set from the unit's own edge when SetNewAction picks a skill.
        /// </summary>
        public Vector3 skillActionPosition;

        /// <summary>
        /// One shared head icon for the potion, poison and food states. It is created on first need
        /// and released when no state is left to show.
        /// </summary>
        private SpineEffect statusHeadEffect = null;
        /// <summary>
        /// Bit set of the StatusHeadEffectType flags that are currently requested for the head
        /// icon.
        /// </summary>
        private StatusHeadEffectType currentStatusHeadEffectType;

        /// <summary>
        /// Where the unit must stand to act on its primary target; with no target it stays where it
        /// is. For a basic attack a player unit stops left of the target: the target's left edge
        /// minus its own right extent minus the stage attack distance, e.g. 2.0 - 0.3 - 0.5 = 1.2.
        /// Enemy units mirror this on the right side. Skill actions use skillActionPosition
        /// instead.
        /// </summary>
        public Vector3 attackPosition
        {
            get
            {
                if (targetUnit == null)
                {
                    return cachedTransform.position;
                }

                if (currentAction.skill == null)
                {
                    return new Vector3(((int)currentCamp == (int)CampType.Player ? targetUnit.leftXPos - objectSize.rightXSize - BattleStage.Instance.attackDistance : targetUnit.rightXPos + objectSize.leftXSize + BattleStage.Instance.attackDistance), targetUnit.cachedTransform.position.y, targetUnit.cachedTransform.position.z);
                }
                else
                {
                    return skillActionPosition;
                }
            }
        }
        public bool willBeAttacked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Set by SetUnit for a player unit outside PVP whose element the stage does not use. Such
        /// units are drawn smaller behind the others and never count as active.
        /// </summary>
        public bool isBackgroundUnit { get; private set; }

        /// <summary>
        /// Handle of the running _TiredAction coroutine, kept so StopTiredAction can cancel it. It
        /// stays null in tutorials, where no timer is started.
        /// </summary>
        private Coroutine _tiredAction = null;
        public bool isTired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Guards StartTiredAction against starting twice; only StopTiredAction clears it.
        /// </summary>
        public bool isStartTiredAction { get; private set; }
        public bool isFlying { get; set; }
        public bool isMoving { get; set; }
        public bool isDie { get; private set; }
        /// <summary>
        /// Indexes the pool directly, so it depends on _InitStatus having added the stun entry.
        /// </summary>
        public bool isStun
        {
            get
            {
                return mEKStatusPool[EKUnitStatusType.stun].isEnter;
            }
        }
        /// <summary>
        /// Dead, inactive or stunned units can neither act nor walk. Background units also count
        /// here, because isActive is false for them.
        /// </summary>
        public bool isUnableAction
        {
            get
            {
                return isDie || !isActive || isStun;
            }
        }
        /// <summary>
        /// Stunned units remain valid targets; only death or inactivity removes a unit from
        /// targeting.
        /// </summary>
        public bool isAvailableTarget
        {
            get
            {
                return !isDie && isActive;
            }
        }

        /// <summary>
        /// Background units are never active even while shown, which keeps them out of targeting
        /// and out of action.
        /// </summary>
        public override bool isActive
        {
            get
            {
                return m_isActive && !isBackgroundUnit;
            }
        }

        public bool AvailableAction
        {
            get
            {
                // Outside PVP a unit can act when its action has started or its own data allows it,
                // and it is not stunned, dead or inactive. In PVP it acts only when it is idle or has
                // queued recorded commands, whatever its state.
                if(!BattleStage.Instance.isPVPStage)
                    return (currentAction.progress == BattleAction.Progress.Start || battleUnitData.AvailableAction) && !isUnableAction;
                else
                    return currentAction.progress == BattleAction.Progress.End || recordQueue.Count > 0;
            }
        }
        public bool AvailableWalk
        {
            get
            {
                return !isUnableAction;
            }
        }
        /// <summary>
        /// Null until SetUnit has stored a BattleUnitData.
        /// </summary>
        public Unit unit
        {
            get
            {
                if (battleUnitData == null)
                {
                    return null;
                }

                return battleUnitData.Unit;
            }
        }
        public UnitData unitData
        {
            get
            {
                if (battleUnitData == null)
                {
                    return null;
                }

                return battleUnitData.UnitData;
            }
        }
        /// <summary>
        /// Reads the base object data as BattleUnitData. SetUnit stores a BattleUnitData there, and
        /// a null value stays null.
        /// </summary>
        public BattleUnitData battleUnitData
        {
            get
            {
                return (BattleUnitData)objectData;
            }
        }
        /// <summary>
        /// Added once in _Init. It receives pause changes and replays the last animation after a
        /// model change.
        /// </summary>
        public BattleUnitAnimator animator { get; private set; }

        public Transform formationTransform { get; private set; }

        /// <summary>
        /// The unit's home spot in its formation, falling back to its current position when no
        /// formation transform was given.
        /// </summary>
        public Vector3 formationPosition
        {
            get
            {
                if (formationTransform != null)
                {
                    return formationTransform.position;
                }
                else
                {
                    return cachedTransform.position;
                }
            }
        }

        /// <summary>
        /// First entry of targetUnits, or null when the list is empty.
        /// </summary>
        public BattleUnit targetUnit
        {
            get
            {
                if (targetUnits.Count > 0)
                {
                    return targetUnits[0];
                }

                return null;
            }
        }

        public HUDLabel textBox { get; private set; }

        /// <summary>
        /// Spawn record that supplies rewards and the boss flag. It stays null for units shown
        /// without one, and DropItem then creates nothing.
        /// </summary>
        public BattleStage.AppearUnit appearInfo { get; private set; }

        public void SetAppearInfo(BattleStage.AppearUnit appearInfo)
        {
            this.appearInfo = appearInfo;
        }

        /// <summary>
        /// Spawns reward visuals where this unit stands and returns them to the caller; none of the
        /// box, gold or diamond effects destroys itself. Nothing is created when stage drops are
        /// off or appearInfo is null. Otherwise an experience label comes first, then item boxes,
        /// then gold and diamond piles. Each drop is registered with the background manager as a
        /// map object.
        /// </summary>
        public List<SpineEffect> DropItem()
        {
            List<SpineEffect> dropEffects = new List<SpineEffect>();
            if (!BattleStage.Instance.isOnDropItem)
            {
                return dropEffects;
            }

            if (appearInfo == null)
            {
                return dropEffects;
            }

            // Reuses the recovery label prefab to show the experience reward above the unit.
            DamageEffect expEffect = Singleton<EffectObjectPool>.Instance.ShowObject("RecoveryEffect", true) as DamageEffect;
            expEffect.cachedTransform.parent = BattleStage.Instance.Stage;
            expEffect.cachedTransform.position = objectSize.TopTransform != null ? objectSize.TopTransform.position : cachedTransform.position;
            expEffect.cachedTransform.localScale = Vector3.one;
            expEffect.StartDamageEffect(appearInfo.exp, 0f, true);

            SpineEffect dropEffect = null;
            Vector3 dropPosition = cachedTransform.position;
            // Boxes start slightly below the unit's feet.
            dropPosition.y -= 0.02f;

            if (appearInfo.dropItems != null)
            {
                for (int i = 0; i < appearInfo.dropItems.Count; i++)
                {
                    // The offsets add up over the loop. Box 0 sits at x+0, y-0.02; box 1 at
                    // x+0.04, y-0.04; box 2 at x+0.12, y-0.08. Setting z from y draws lower boxes
                    // in front.
                    dropPosition.x += 0.04f * i;
                    dropPosition.y -= 0.02f * i;
                    dropPosition.z = dropPosition.y;

                    ItemData itemData = ItemTable.GetData(appearInfo.dropItems[i]);
                    if (itemData != null)
                    {
                        StringBuilder skinName = new StringBuilder();
                        skinName.Append(itemData.IconFileName);
                        // Item types 11 to 18 at grade 0 look for a skin named with the extra
                        // suffix _0.
                        if ((int)itemData.itemType >= 11 && (int)itemData.itemType <= 18 && itemData.Grade == 0)
                        {
                            skinName.Append("_0");
                        }

                        dropEffect = Singleton<EffectObjectPool>.Instance.ShowObject("droptem_box", BattleStage.Instance.Stage, dropPosition, true) as SpineEffect;
                        if (dropEffect != null)
                        {
                            // Box types 2 and 3 swap the closed and open attachments for the
                            // silver or gold art. Any other type restores the basic attachments.
                            if (appearInfo.boxType == 2)
                            {
                                dropEffect.skeleton.skeleton.SetAttachment2("basic", dropEffect.skeleton.skeleton.GetAttachment("silver", "basic_silver"));
                                dropEffect.skeleton.skeleton.SetAttachment2("basic2", dropEffect.skeleton.skeleton.GetAttachment("open_silver", "open_silver"));
                            }
                            else if (appearInfo.boxType == 3)
                            {
                                dropEffect.skeleton.skeleton.SetAttachment2("basic", dropEffect.skeleton.skeleton.GetAttachment("gold", "basic_gold"));
                                dropEffect.skeleton.skeleton.SetAttachment2("basic2", dropEffect.skeleton.skeleton.GetAttachment("open_gold", "open_gold"));
                            }
                            else
                            {
                                dropEffect.skeleton.skeleton.SetAttachment("basic", "basic");
                                dropEffect.skeleton.skeleton.SetAttachment("basic2", "open");
                            }

                            // Falls back to the default skin when the box skeleton has no skin
                            // with the item's name.
                            if (!string.IsNullOrEmpty(skinName.ToString()) && dropEffect.skeleton.skeleton.Data.FindSkin(skinName.ToString()) != null)
                            {
                                dropEffect.skeleton.skeleton.SetSkin(skinName.ToString());
                            }
                            else
                            {
                                dropEffect.skeleton.skeleton.SetSkin("default");
                            }

                            dropEffect.isAutoDestory = false;
                            dropEffect.PlayAnimation("start", false, false);
                            dropEffect.AddAnimation("idle", true, 0f, false);
                            dropEffects.Add(dropEffect);

                            // The box sound plays once, and only if the first box was created.
                            if (i == 0)
                            {
                                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "box");
                            }

                            // A pooled effect without a BattleMapObject gets one added, so the
                            // background manager can track the drop.
                            BattleMapObject mapObject = dropEffect.GetComponent<BattleMapObject>();
                            if (mapObject == null)
                            {
                                mapObject = dropEffect.gameObject.AddComponent<BattleMapObject>();
                            }
                            if (mapObject != null)
                            {
                                BattleStage.Instance.BGManager.RegisterMapObject(mapObject);
                            }
                        }
                    }
                }
            }

            // Gold and diamonds drop from the unit's own position, not from the last box position.
            dropPosition = cachedTransform.position;

            if (appearInfo.dropGold > 0)
            {
                // One pile per 100 gold rounded up, kept between 1 and 10: 250 gold gives 3 piles
                // and 5000 gives 10.
                int goldCount = Mathf.Clamp(Mathf.CeilToInt(appearInfo.dropGold / 100f), 1, 10);
                for (int i = 0; i < goldCount; i++)
                {
                    dropEffect = Singleton<EffectObjectPool>.Instance.ShowObject("droptem_gold", BattleStage.Instance.Stage, dropPosition, true) as SpineEffect;
                    dropEffect.isAutoDestory = false;
                    dropEffect.PlayAnimation("idle", true, false);
                    // Each pile pops 0.04 s after the one before it.
                    dropEffect.StartPopEffect(i * 0.04f);
                    dropEffects.Add(dropEffect);

                    BattleMapObject mapObject = dropEffect.GetComponent<BattleMapObject>();
                    if (mapObject == null)
                    {
                        mapObject = dropEffect.gameObject.AddComponent<BattleMapObject>();
                    }
                    if (mapObject != null)
                    {
                        BattleStage.Instance.BGManager.RegisterMapObject(mapObject);
                    }
                }
            }

            if (appearInfo.dropDiamond > 0)
            {
                // One gem per 10 diamonds rounded up, kept between 1 and 5: 7 gives 1 gem and 42
                // gives 5.
                int diamondCount = Mathf.Clamp(Mathf.CeilToInt(appearInfo.dropDiamond / 10f), 1, 5);
                for (int i = 0; i < diamondCount; i++)
                {
                    dropEffect = Singleton<EffectObjectPool>.Instance.ShowObject("droptem_dia", BattleStage.Instance.Stage, dropPosition, true) as SpineEffect;
                    dropEffect.isAutoDestory = false;
                    dropEffect.PlayAnimation("idle", true, false);
                    dropEffect.StartPopEffect(i * 0.04f);
                    dropEffects.Add(dropEffect);

                    BattleMapObject mapObject = dropEffect.GetComponent<BattleMapObject>();
                    if (mapObject == null)
                    {
                        mapObject = dropEffect.gameObject.AddComponent<BattleMapObject>();
                    }
                    if (mapObject != null)
                    {
                        BattleStage.Instance.BGManager.RegisterMapObject(mapObject);
                    }
                }
            }

            // One shared sound covers any currency drop.
            if (appearInfo.dropDiamond > 0 || appearInfo.dropGold > 0)
            {
                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "gold");
            }

            return dropEffects;
        }

        /// <summary>
        /// False when the unit has no spawn record.
        /// </summary>
        public bool isBoss
        {
            get
            {
                if (appearInfo != null)
                {
                    return appearInfo.isBoss;
                }

                return false;
            }
        }

        /// <summary>
        /// Passes the new state to the animator and the action object only when the pause state
        /// actually changes.
        /// </summary>
        public override void SetPause(bool pause)
        {
            if (m_isPause != pause)
            {
                m_isPause = pause;

                if (animator != null)
                {
                    animator.SetPause(m_isPause);
                }

                if (actionObject != null)
                {
                    actionObject.SetPause(m_isPause);
                }
            }
        }

		/// <summary>
		/// Exposes the live pool, so callers see and can change the same dictionary.
		/// </summary>
		public Dictionary<EKUnitStatusType, EKUnitStatus> EKStatusPool
		{
			get { return mEKStatusPool; }
		}
		/// <summary>
		/// None means no status is required, so it returns true. A type missing from the pool
		/// returns false.
		/// </summary>
		public bool isEnterUnitStatus(EKUnitStatusType statusType)
        {
            if (statusType == EKUnitStatusType.None)
            {
                return true;
            }
            else if (EKStatusPool.ContainsKey(statusType))
            {
                return EKStatusPool[statusType].isEnter;
            }

            return false;
        }
        /// <summary>
        /// Elemental.None matches every unit. Apart from that, a unit without data matches nothing.
        /// </summary>
        public bool isSameElemental(Elemental elemental)
        {
            if (elemental == Elemental.None)
            {
                return true;
            }
            else if (unit == null)
            {
                return false;
            }
            else
            {
                return unit.Elemental == elemental;
            }
        }

        /// <summary>
        /// Makes an empty child GameObject at the parent's local origin with unit scale and adds a
        /// BattleUnit to it. The model and data are supplied later through ShowObject.
        /// </summary>
        public static BattleUnit Create(Transform parent)
        {
            GameObject gameObject = new GameObject();
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;

            BattleUnit battleUnit = null;
            battleUnit = gameObject.AddComponent<BattleUnit>();
            return battleUnit;
        }

		/// <summary>
		/// Sets the object type and creates the unit's state machine, linked back to this unit. It
		/// adds the animator only once and hooks model changes so the last animation replays on the
		/// new model. It then builds the status pool.
		/// </summary>
		protected override void _Init()
		{
			base._Init();

			m_objType = TObject.ObjectType.Unit;
			m_fsm = new CFSM_BattleUnit();
			m_fsm.ownerObject = this;

			if (animator == null)
			{
				animator = gameObject.AddComponent<BattleUnitAnimator>();
				animator.Init(this);
			}

			OnChangeModel += BattleUnit_OnChangeModel;

			_InitStatus();
		}

        /// <summary>
        /// Before the base swap, the skill message anchor and the status message are moved under
        /// the unit's own transform, because they are children of the current model's top anchor.
        /// After the new model is in place, the skill message anchor (0.4 up), soul icon (0.17 up,
        /// 0.8 scale) and status message (0.08 up) are either created from resources on first use
        /// or re-attached to the new top anchor.
        /// </summary>
        public override void SetModel(SkeletonAnimation model, string modelName, string skin)
        {
            if (skillMessageTransform != null)
            {
                skillMessageTransform.parent = cachedTransform;
            }
            if (statusMessage != null)
            {
                statusMessage.transform.parent = cachedTransform;
            }

            base.SetModel(model, modelName, skin);

            if (skillMessageTransform == null)
            {
                skillMessageTransform = new GameObject("SkillMessagePos").transform;
                skillMessageTransform.parent = objectSize.TopTransform;
                skillMessageTransform.localScale = Vector3.one;
                skillMessageTransform.localPosition = new Vector3(0f, 0.4f, 0f);
            }
            else
            {
                skillMessageTransform.parent = objectSize.TopTransform;
                skillMessageTransform.localScale = Vector3.one;
                skillMessageTransform.localPosition = new Vector3(0f, 0.4f, 0f);
            }

            if (soulIcon == null)
            {
                GameObject soulIconObj = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "DD/Battle/SoulIcon");
                if (soulIconObj)
                {
                    GameObject soulIconGO = GameObject.Instantiate<GameObject>(soulIconObj);
                    soulIconGO.transform.parent = objectSize.TopTransform;
                    soulIcon = soulIconGO.GetComponent<BattleSoulIcon>();
                    soulIcon.transform.localPosition = new Vector3(0f, 0.17f, 0f);
                    soulIcon.transform.localScale = Vector3.one * 0.8f;
                }
            }
            else
            {
                soulIcon.transform.parent = objectSize.TopTransform;
                soulIcon.transform.localPosition = new Vector3(0f, 0.17f, 0f);
                soulIcon.transform.localScale = Vector3.one * 0.8f;
            }

            if (statusMessage == null)
            {
                GameObject statusMessageObj = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "DD/Battle/StatusMessage");
                if (statusMessageObj)
                {
                    GameObject colorMessageGO = GameObject.Instantiate<GameObject>(statusMessageObj);
                    colorMessageGO.transform.parent = objectSize.TopTransform;
                    colorMessageGO.transform.localPosition = new Vector3(0f, 0.08f, 0f);
                    colorMessageGO.transform.localScale = Vector3.one;

                    statusMessage = colorMessageGO.GetComponent<EKUnitStatusMessage>();
                    statusMessage.init(this);
                }
            }
            else
            {
                statusMessage.transform.parent = objectSize.TopTransform;
                statusMessage.transform.localPosition = new Vector3(0f, 0.08f, 0f);
                statusMessage.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Keeps the action object in step with the unit's skill. The held object is destroyed when
        /// the skill is gone or names another action object. A new one is created when a skill
        /// exists and no matching object is held. With the same key on both sides nothing changes.
        /// </summary>
        public void SetActionObject(Unit unit)
        {
            if (actionObject != null)
            {
                if (unit.skill == null || actionObject.key != unit.skill.actionObject)
                {
                    actionObject.DestoryObject();
                    this.actionObject = null;
                }
            }

            if (unit.skill != null)
            {
                if (this.actionObject == null || unit.skill.actionObject != actionObject.key)
                {
                    this.actionObject = ActionObject.CreateObject(unit.skill.actionObject);
                }
            }
        }

        private void BattleUnit_OnChangeModel()
        {
            animator.ReplayLastAnimation();
        }

        /// <summary>
        /// Hides any existing label first, so only one text box follows the unit.
        /// </summary>
        public void ShowTextBox(string text, float showTime = 0.0f, bool isWhite = true)
        {
            HideTextBox();
            textBox = UI_Singleton<FollowUIManager>.Instance.ShowLabel(skillMessageTransform, text, showTime, isWhite, true);
        }

        public void HideTextBox()
        {
            if (textBox != null)
            {
                textBox.HideObject();
            }
        }

        /// <summary>
        /// Prepares and places the unit for a new appearance. The camp is set before SetUnit, which
        /// decides isBackgroundUnit from it. SetUnit runs before SetSoulIcon, which reads the unit
        /// when given a null list. _InitData runs after SetUnit so it resets the data SetUnit may
        /// have replaced. A unit that is not alive is hidden instead of shown.
        /// </summary>
        public void ShowObject(Unit unit, List<int> equipSouls, CampType campType, Transform formation, Vector3 position)
        {
            SetCampType(campType);
            HideEffectObject();
            HideTextBox();

            SetUnit(unit);

            StopHitAction();

            SetSoulIcon(equipSouls);

            HideStatusHeadEffect(StatusHeadEffectType.Potion);
            // Stopped first so a reshow never runs two polling loops. Only player units outside
            // PVP poll for potions.
            StopCoroutine("_CheckPositionUse");
            if (campType == CampType.Player && !BattleStage.Instance.isPVPStage)
            {
                StartCoroutine("_CheckPositionUse");
            }

            formationTransform = formation;

            _InitData();

            this.isOnHPGauge = BattleStage.Instance.isOnHpGauge;

            // Speed buff tiers on the camp: 50 or more plays speed_3, 30 up to 50 plays speed_2,
            // and any lower positive value plays speed_1.
            if (BattleStage.Instance.GetBuffPower(currentCamp, EKUnitStatusType.speed_up) > 0f)
            {
                Vector3 tmpPos = new Vector3(0f, 0f, -0.001f);
                SpineEffect effectInfoIan = (SpineEffect)ShowEffectObject("effect_speedpotion", objectSize.CenterTransform, tmpPos);
                if (effectInfoIan != null)
                {
                    if (BattleStage.Instance.GetBuffPower(currentCamp, EKUnitStatusType.speed_up) >= 50f)
                    {
                        effectInfoIan.PlayAnimation("speed_3", true, true);
                    }
                    else if (BattleStage.Instance.GetBuffPower(currentCamp, EKUnitStatusType.speed_up) >= 30f)
                    {
                        effectInfoIan.PlayAnimation("speed_2", true, true);
                    }
                    else
                    {
                        effectInfoIan.PlayAnimation("speed_1", true, true);
                    }
                }
            }

            if (isBackgroundUnit)
            {
                // Background units are lifted and squeezed vertically, because the distance above
                // 4.0 is divided by 5. With the stage at y 0, y 4.0 maps to 4.6 and y 5.0 maps to
                // 4.8.
                position.y = BattleStage.Instance.Stage.position.y + 4.6f + ((position.y - (4.0f + BattleStage.Instance.Stage.position.y)) / 5.0f);
            }

            // A hidden unit gets its idle model set before it is shown; for background units this
            // is the front skeleton.
            if (!m_isActive)
            {
                ApplyModelActive(BattleUnitAnimationType.idle);
            }

            if (unit.lifeStatus == Unit.LifeStatus.alive)
            {
                base.ShowObject(position);
            }
            else if (isActive)
            {
                HideObject();
            }
        }

        /// <summary>
        /// With a null list, the ids of the unit's equipped spirits are collected in dictionary
        /// order and shown instead.
        /// </summary>
        public void SetSoulIcon(List<int> equipSouls)
        {
            if (equipSouls == null)
            {
                equipSouls = new List<int>();
                foreach (Spirit spirit in unit.EquipSpirit.Values)
                {
                    equipSouls.Add(spirit.id);
                }
            }

            soulIcon.ShowIcon(equipSouls);
        }

        /// <summary>
        /// Shows the unit at its formation spot and takes the soul icons from the unit's own
        /// spirits.
        /// </summary>
        public void ShowObject(Unit unit, TObject.CampType campType, Transform formation)
        {
            ShowObject(unit, null, campType, formation, formation.position);
        }

        /// <summary>
        /// Besides the base hide, clears effects, any pending hit coroutine, the action object and
        /// potion polling, then raises OnHide.
        /// </summary>
        public override void HideObject()
        {
            base.HideObject();

            HideEffectObject();
            StopHitAction();

            if (actionObject != null)
            {
                actionObject.HideObject();
            }

            StopCoroutine("_CheckPositionUse");
            if (OnHide != null)
            {
                OnHide();
            }
        }

        /// <summary>
        /// Resets per-appearance state. This covers the flags, an idle action, queued PVP commands,
        /// targets, every status and the tired state, and finally the data's own values.
        /// </summary>
        private void _InitData()
        {
            isMoving = false;
            isFlying = false;
            isDie = false;

            currentAction.progress = BattleAction.Progress.End;
            currentAction.remainFlyCount = 0;

            recordQueue.Clear();
            targetUnits.Clear();

            ExitStatus();
            StopTiredAction();

            battleUnitData.ResetData();

            _UpdateHPGauge();
        }

        /// <summary>
        /// Binds a unit and reports whether the model or data was replaced. The model is rebuilt
        /// only when a prefab exists and either no unit is bound yet or the model name differs;
        /// otherwise only a changed skin is applied. Data is rebuilt when the unit or its Data
        /// differ, and on every stage whose type is not None. A null unit returns false and changes
        /// nothing.
        /// </summary>
        public virtual bool SetUnit(Unit unit)
        {
            if (unit == null)
            {
                return false;
            }

            bool isModify = false;

            if (this.unit == null || this._modelName != unit.model)
            {
                if (unit.GetModelPrefab() != null)
                {
                    SetModel(GameObject.Instantiate<GameObject>(unit.GetModelPrefab()).GetComponent<SkeletonAnimation>(), unit.model, unit.skin);
                    isModify = true;
                }
            }

            if (!isModify && (this.unit == null || this._skinName != unit.skin))
            {
                SetSkin(unit.skin);
            }


            if (unit != this.unit || unit.Data != this.unitData || BattleStage.Instance.stageData.stageType != StageType.None)
            {
                SetObjectData(new BattleUnitData(this, unit, BattleStage.Instance.stageData.stageType));
                isModify = true;
            }

            SetActionObject(unit);

            // Outside PVP, a player unit whose element the stage does not use becomes a background
            // unit.
            isBackgroundUnit = (BattleStage.Instance.isPVPStage == false && currentCamp == CampType.Player && !BattleStage.Instance.stageData.CheckUseElemental(battleUnitData.Elemental));

            if (modelSkeleton != null && modelTransform != null)
            {
                // On the same sorting layer, background units draw at order -3 and 0.8 scale,
                // behind regular units at order 0 and full scale.
                if (isBackgroundUnit)
                {
                    Renderer renderer = modelSkeleton.GetComponent<Renderer>();
                    renderer.sortingLayerName = "BattleObject";
                    renderer.sortingOrder = -3;
                    modelTransform.localScale = Vector3.one * 0.8f;
                }
                else
                {
                    Renderer renderer = modelSkeleton.GetComponent<Renderer>();
                    renderer.sortingLayerName = "BattleObject";
                    renderer.sortingOrder = 0;
                    modelTransform.localScale = Vector3.one;
                }
            }

            return isModify;
        }

        /// <summary>
        /// Subscribes to or unsubscribes from the bound unit's events. The attatchEvent flag
        /// prevents subscribing or removing twice, and nothing happens while no unit is bound.
        /// </summary>
        public void AttatchEventListener(bool isAttatch)
        {
            if (unit != null && attatchEvent != isAttatch)
            {
                if (isAttatch)
                {
                    unit.OnEnchant += Unit_OnEnchant;
                    unit.OnChangeSpirit += Unit_OnChangeSpirit;
                    unit.OnHealing += Unit_OnHealing;
                    unit.OnRevival += Unit_OnRevival;
                    unit.OnDeath += Unit_OnDeath;
                }
                else
                {
                    unit.OnEnchant -= Unit_OnEnchant;
                    unit.OnChangeSpirit -= Unit_OnChangeSpirit;
                    unit.OnHealing -= Unit_OnHealing;
                    unit.OnRevival -= Unit_OnRevival;
                    unit.OnDeath -= Unit_OnDeath;
                }
                attatchEvent = isAttatch;
            }
        }

        private void Unit_OnChangeSpirit()
        {
            SetSoulIcon(null);
        }

        /// <summary>
        /// Whether the handlers are currently attached to the bound unit.
        /// </summary>
        bool attatchEvent = false;
        /// <summary>
        /// Detaches the unit's event handlers when the data is released.
        /// </summary>
        public override void _ReleaseObjectData()
        {
            AttatchEventListener(false);
        }

        /// <summary>
        /// Reattaches the handlers once new data is in place.
        /// </summary>
        public override void _initializeObjectData()
        {
            AttatchEventListener(true);
            _UpdateHPGauge();
        }

        private void Unit_OnDeath()
        {
        }

        /// <summary>
        /// The revival runs through a coroutine, so the reshow happens one frame later.
        /// </summary>
        private void Unit_OnRevival()
        {
            StopCoroutine(_Revival());
            StartCoroutine(_Revival());
        }

        /// <summary>
        /// After one frame the unit reappears at its formation spot through the full ShowObject
        /// path, and then the stage rechecks its living player units. formationTransform must be
        /// set for this to work.
        /// </summary>
        IEnumerator _Revival()
        {
            yield return null;

            ShowObject(unit, null, currentCamp, formationTransform, formationTransform.position);

            BattleStage.Instance.CheckLivePlayerUnit();
        }

        /// <summary>
        /// Restores a flat 20 HP, capped at max: 90 of 100 becomes 100, and 50 becomes 70. The
        /// heart effect and its sound need the center anchor.
        /// </summary>
        public void HealingUnit()
        {
            battleUnitData.CurrentHP = Mathf.Min(battleUnitData.CurrentHP + 20.0f, battleUnitData.HP);


            if (objectSize != null && objectSize.CenterTransform != null)
            {
                SpineEffect healEffect = Singleton<EffectObjectPool>.Instance.ShowObject("effect_heart", BattleStage.Instance.Stage, objectSize.CenterTransform.position, true) as SpineEffect;
                if (healEffect != null)
                {
                    healEffect.isAutoDestory = false;
                    healEffect.PlayAnimation("medium", false, true);
                }

                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "heal");
            }

            _UpdateHPGauge();
        }

        /// <summary>
        /// Shows the healing effect for an item, sized by grade: below 2 small, 2 medium, 3 and up
        /// large. It changes no HP itself.
        /// </summary>
        private void Unit_OnHealing(ItemData itemdata)
        {
            string animationId = "small";
            if (itemdata.Grade < 2)
            {
                animationId = "small";
            }
            else if (itemdata.Grade < 3)
            {
                animationId = "medium";
            }
            else
            {
                animationId = "large";
            }


            if (objectSize != null && objectSize.CenterTransform != null)
            {
                SpineEffect healEffect = Singleton<EffectObjectPool>.Instance.ShowObject("effect_heart", BattleStage.Instance.Stage, objectSize.CenterTransform.position, true) as SpineEffect;
                if (healEffect != null)
                {
                    healEffect.isAutoDestory = false;
                    healEffect.PlayAnimation(animationId, false, true);
                }

                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "heal");
            }

            _UpdateHPGauge();
        }

        /// <summary>
        /// If an enchant changes whether the unit belongs in the background, the unit is fully
        /// reshown and its idle model applied. Otherwise it is rebound, and a living unit whose
        /// model or data changed is sent back to idle.
        /// </summary>
        private void Unit_OnEnchant()
        {
            if (isBackgroundUnit != (BattleStage.Instance.isPVPStage == false && currentCamp == CampType.Player && !BattleStage.Instance.stageData.CheckUseElemental(unit.Elemental)))
            {
                ShowObject(unit, currentCamp, formationTransform);
                ApplyModelActive(BattleUnitAnimationType.idle);
            }
            else
            {
                if(SetUnit(unit))
                {
                    if (unit.lifeStatus == Unit.LifeStatus.alive)
                        CFSM.SendFSMMessage(this, FSM_INPUT.FSM_INPUT_ID_IDLE);
                }
            }
        }

        /// <summary>
        /// Background units show their front skeleton only while idle and the main skeleton for any
        /// other animation. Regular units always use the main skeleton.
        /// </summary>
        public void ApplyModelActive(BattleUnitAnimationType animationType)
        {
            if (isBackgroundUnit)
            {
                if (animationType == BattleUnitAnimationType.idle)
                {
                    modelSkeleton.gameObject.SetActive(false);
                    frontModelSkeleton.gameObject.SetActive(true);
                }
                else
                {
                    modelSkeleton.gameObject.SetActive(true);
                    frontModelSkeleton.gameObject.SetActive(false);
                }
            }
            else
            {
                modelSkeleton.gameObject.SetActive(true);
                frontModelSkeleton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A paused stage stops the update before the base runs. OnUpdate fires only after a
        /// successful base update.
        /// </summary>
        protected override bool _Update()
        {
            if (BattleStage.Instance.isPause)
            {
                return false;
            }

            if (!base._Update())
            {
                return false;
            }

            if (OnUpdate != null)
            {
                OnUpdate();
            }

            return true;
        }

        /// <summary>
        /// Potion loop for player units. While the unit can act, it drinks when HP is at or below
        /// 50 percent, or when the selected potion's full value fits: it shows the potion icon,
        /// waits 0.3 s, asks the quick slot for one HP potion, passes any delivered potion to the
        /// unit's healing and waits another 0.3 s. Example: 700 of 1000 HP with a 300 potion uses
        /// it, since 700 + 300 ≤ 1000. Otherwise the icon is hidden and the loop checks again after
        /// 0.1 s.
        /// </summary>
        IEnumerator _CheckPositionUse()
        {
            while (true)
            {
                if (!isUnableAction)
                {
                    if (battleUnitData.HPPercent <= 0.5f)
                    {
                        ShowStatusHeadEffect(StatusHeadEffectType.Potion);
                        yield return new WaitForSeconds(0.3f);

                        UI_Singleton<QuickSlotUI>.Instance.Use(ItemType.HpPotion, 1, -1, Elemental.None, (itemData) =>
                        {
                            if (itemData != null)
                            {
                                unit.onHealing(itemData);
                            }
                        });

                        yield return new WaitForSeconds(0.3f);
                    }
                    else if (UI_Singleton<QuickSlotUI>.Instance.currentUsePotion != null && (battleUnitData.CurrentHP + UI_Singleton<QuickSlotUI>.Instance.currentUsePotion.Value <= battleUnitData.HP))
                    {
                        ShowStatusHeadEffect(StatusHeadEffectType.Potion);
                        yield return new WaitForSeconds(0.3f);


                        UI_Singleton<QuickSlotUI>.Instance.Use(ItemType.HpPotion, 1, -1, Elemental.None, (itemData) =>
                        {
                            if (itemData != null)
                            {
                                unit.onHealing(itemData);
                            }
                        });

                        yield return new WaitForSeconds(0.3f);
                    }
                    else
                    {
                        HideStatusHeadEffect(StatusHeadEffectType.Potion);
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        /// <summary>
        /// Lowers ActionGuage by the given amount; ActionEnd later refills it with a fresh delay.
        /// </summary>
        public void IncreaseActionGauge(float increase)
        {
            if (battleUnitData != null)
            {
                battleUnitData.ActionGuage -= increase;
            }
        }

        /// <summary>
        /// Returns true at once for an action already under way, without raising OnActionStart
        /// again. Otherwise it starts a new action and raises the event only on success.
        /// </summary>
        public bool ActionStart()
        {
            if (currentAction.progress == BattleAction.Progress.Start)
            {
                return true;
            }
            else
            {
                if (SetNewAction())
                {
                    if (OnActionStart != null)
                    {
                        OnActionStart();
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refills the gauge with a random delay between 80 and 120 percent of delayTime, each
        /// bound rounded up: a delay of 10 gives 8 to 12. Then the targets are cleared and the
        /// action is marked ended.
        /// </summary>
        public void ActionEnd()
        {
            if (battleUnitData != null)
            {
                battleUnitData.ActionGuage = Util.Rand(Mathf.CeilToInt(battleUnitData.delayTime * 0.8f), Mathf.CeilToInt(battleUnitData.delayTime * 1.2f));
            }
            targetUnits.Clear();

            currentAction.progress = BattleAction.Progress.End;

            if (OnActionEnd != null)
            {
                OnActionEnd();
            }
        }

        /// <summary>
        /// Marks the unit airborne. Outside PVP, CheckActionTarget rejects a flying unit as the
        /// target of a basic attack.
        /// </summary>
        public void FlyStart()
        {
            isFlying = true;

            if (OnFlyStart != null)
            {
                OnFlyStart();
            }
        }

        /// <summary>
        /// Ends the airborne phase and lets a flying action finish its fly step before OnFlyEnd
        /// fires.
        /// </summary>
        public void FlyEnd()
        {
            isFlying = false;

            if (currentAction != null && currentAction.isFlyAction)
            {
                currentAction.EndFlyAction();
            }

            if (OnFlyEnd != null)
            {
                OnFlyEnd();
            }
        }

        public void IncreaseFatigue(int increase)
        {
        }

        /// <summary>
        /// Only player units have their fatigue reset.
        /// </summary>
        public void ResetFatigue()
        {
            if(currentCamp != CampType.Player)
            {
                return;
            }

            if (battleUnitData != null)
            {
                battleUnitData.Fatigue = 0;
            }
        }

        /// <summary>
        /// At fatigue 100 or more, asks the quick slot for one food item of the unit's element and
        /// eats whatever the callback delivers.
        /// </summary>
        public void CheckFoodUse()
        {
            if (battleUnitData.Fatigue >= 100)
            {
                UI_Singleton<QuickSlotUI>.Instance.Use(ItemType.Food, 1, -1, battleUnitData.Elemental, (itemData) =>
                {
                    EatFood(itemData);
                });
            }
        }

        /// <summary>
        /// Ignores null and non-food items. Otherwise it plays the element's fruit effect and ends
        /// the tired state, which also resets fatigue.
        /// </summary>
        public void EatFood(ItemData itemData)
        {
            if (itemData == null)
            {
                return;
            }

            if (itemData.itemType != ItemType.Food)
            {
                return;
            }

            if (objectSize != null && objectSize.CenterTransform != null)
            {
                SpineEffect healEffect = Singleton<EffectObjectPool>.Instance.ShowObject(string.Format("effect_fruit_{0}", battleUnitData.Elemental.ToString()), BattleStage.Instance.Stage, objectSize.CenterTransform.position, true) as SpineEffect;
                if (healEffect != null)
                {
                    healEffect.PlayAnimation("animation", false, true);
                }

                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "heal");
            }

            StopTiredAction();
        }

        /// <summary>
        /// Only a poisoned unit uses a cure potion, and the poison ends only when the quick slot
        /// delivers one.
        /// </summary>
        public void CheckCurePotionUse()
        {
            if (mEKStatusPool[EKUnitStatusType.posion].isEnter)
            {
                UI_Singleton<QuickSlotUI>.Instance.Use(ItemType.CurePotion, 1, -1, Elemental.None, (itemData) =>
                {
                    if (itemData != null)
                    {
                        RemoveStatus(EKUnitStatusType.posion);
                    }
                });
            }
        }

        /// <summary>
        /// Starts the tired state once: the food icon appears and, outside tutorials, a timer runs.
        /// In a tutorial the state lasts until StopTiredAction is called.
        /// </summary>
        public void StartTiredAction(float time)
        {
            if (isStartTiredAction)
            {
                return;
            }

            ShowStatusHeadEffect(StatusHeadEffectType.Food);

            if (BattleStage.Instance.isOnTutorial == false)
            {
                _tiredAction = StartCoroutine(_TiredAction(time));
            }

            isStartTiredAction = true;
        }

        /// <summary>
        /// Bit flags, so several head icon requests can be held at once.
        /// </summary>
        public enum StatusHeadEffectType
        {
            None = 0,
            Food = 1 << 0,
            Poison = 1 << 1,
            Potion = 1 << 2,
        }
        /// <summary>
        /// Adds the requested state to the set and picks the skin by priority: potion (hp) over
        /// poison over food. The food skin is named after the unit's element in lower case, e.g.
        /// fruit_fire, and needs an element. The shared effect sits 0.12 above the unit's height.
        /// </summary>
        public void ShowStatusHeadEffect(StatusHeadEffectType effectType)
        {
            Vector3 localPosition = new Vector3(0f, objectSize.height + 0.12f, 0f);
            if (statusHeadEffect == null)
            {
                statusHeadEffect = Singleton<EffectObjectPool>.Instance.ShowObject_LocalPosition("tired", cachedTransform, localPosition, true) as SpineEffect;
                statusHeadEffect.isAutoDestory = false;
            }

            if ((currentStatusHeadEffectType & effectType) == StatusHeadEffectType.None)
            {
                currentStatusHeadEffectType |= effectType;
            }

            if ((currentStatusHeadEffectType & StatusHeadEffectType.Potion) != StatusHeadEffectType.None)
            {
                statusHeadEffect.skeleton.Skeleton.SetSkin("hp");
            }
            else if ((currentStatusHeadEffectType & StatusHeadEffectType.Poison) != StatusHeadEffectType.None)
            {
                statusHeadEffect.skeleton.Skeleton.SetSkin("poison");
            }
            else if ((currentStatusHeadEffectType & StatusHeadEffectType.Food) != StatusHeadEffectType.None && battleUnitData.Elemental != Elemental.None)
            {
                statusHeadEffect.skeleton.Skeleton.SetSkin(string.Format("fruit_{0}", battleUnitData.Elemental.ToString().ToLower()));
            }
        }
        /// <summary>
        /// Removes one state and falls back to the highest remaining one, using the same priority.
        /// When no skin applies, the effect is hidden and dropped, so the next request creates a
        /// fresh one. A Food bit on a unit without an element stays set in that case.
        /// </summary>
        public void HideStatusHeadEffect(StatusHeadEffectType effectType)
        {
            if (statusHeadEffect == null)
            {
                return;
            }

            if ((currentStatusHeadEffectType & effectType) == StatusHeadEffectType.None)
            {
                return;
            }

            currentStatusHeadEffectType &= ~effectType;

            if ((currentStatusHeadEffectType & StatusHeadEffectType.Potion) != StatusHeadEffectType.None)
            {
                statusHeadEffect.skeleton.Skeleton.SetSkin("hp");
            }
            else if ((currentStatusHeadEffectType & StatusHeadEffectType.Poison) != StatusHeadEffectType.None)
            {
                statusHeadEffect.skeleton.Skeleton.SetSkin("poison");
            }
            else if ((currentStatusHeadEffectType & StatusHeadEffectType.Food) != StatusHeadEffectType.None && battleUnitData.Elemental != Elemental.None)
            {
                statusHeadEffect.skeleton.Skeleton.SetSkin(string.Format("fruit_{0}", battleUnitData.Elemental.ToString().ToLower()));
            }
            else
            {
                statusHeadEffect.HideObject();
                statusHeadEffect = null;
            }
        }

        /// <summary>
        /// Maps the unit's own element to its fruit name, with Dark giving fruit_darkness. Any
        /// other element gives an empty string.
        /// </summary>
        public string GetFoodName(Elemental elemental)
        {
            switch (battleUnitData.Elemental)
            {
                case Elemental.Fire:
                    return "fruit_fire";
                case Elemental.Wind:
                    return "fruit_wind";
                case Elemental.Earth:
                    return "fruit_earth";
                case Elemental.Water:
                    return "fruit_water";
                case Elemental.Light:
                    return "fruit_light";
                case Elemental.Dark:
                    return "fruit_darkness";
            }

            return string.Empty;
        }

        /// <summary>
        /// Cancels the timer, removes the food icon, resets fatigue for player units and allows a
        /// new tired state to start.
        /// </summary>
        public void StopTiredAction()
        {
            if (_tiredAction != null)
            {
                StopCoroutine(_tiredAction);
                _tiredAction = null;
            }
            HideStatusHeadEffect(StatusHeadEffectType.Food);
            ResetFatigue();
            isStartTiredAction = false;
        }

        /// <summary>
        /// Tries food 0.5 s in, then ends the tired state when the given time is up. With 3 s, food
        /// is checked at 0.5 s and the state ends at 3 s.
        /// </summary>
        IEnumerator _TiredAction(float time)
        {
            yield return new WaitForSeconds(0.5f);

            CheckFoodUse();

            yield return new WaitForSeconds(time - 0.5f);

            StopTiredAction();
        }

        /// <summary>
        /// Uses the stage's basic targeting when no skill is set and the skill's target info
        /// otherwise. The list is replaced and its first entry returned.
        /// </summary>
        public BattleUnit SearchTargetUnit()
        {
            if (currentAction.skill == null)
            {
                targetUnits = BattleStage.Instance.GetTargetUnit(this);
            }
            else
            {
                targetUnits = BattleStage.Instance.GetTargetUnit(this, currentAction.skill.targetInfo, false);
            }
            return targetUnit;
        }

        /// <summary>
        /// Tells whether the current action may continue; an idle unit always may. Outside PVP, a
        /// running action needs a living, active target, which for a basic attack must also not be
        /// flying. For PVP basic attacks, a target that is no longer available ends the action. Any
        /// refusal searches for new targets and returns false, so the caller can try again.
        /// </summary>
        public bool CheckActionTarget()
        {
            if (BattleStage.Instance.isPVPStage && currentAction.skill == null)
            {
                if (currentAction.progress == BattleAction.Progress.End)
                {
                    return true;
                }
                else
                {
                    if (targetUnit != null)
                    {
                        if (targetUnit.isAvailableTarget)
                        {
                            return true;
                        }
                        else
                        {
                            ActionEnd();
                        }
                    }
                }

                return false;
            }
            else
            {
                if (currentAction.progress == BattleAction.Progress.End)
                {
                    return true;
                }
                else
                {
                    if (targetUnit != null && targetUnit.isAvailableTarget)
                    {
                        if (currentAction.skill != null)
                        {
                            return true;
                        }
                        else
                        {
                            if (!targetUnit.isFlying)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            SearchTargetUnit();
            return false;
        }
        /// <summary>
        /// Steps toward the point without passing it and keeps the unit's own depth. Each frame
        /// moves deltaTime times moveSpeed times speed times WalkSpeedScale, e.g. 0.02 × 2 × 1 × 1
        /// = 0.04 units.
        /// </summary>
        public void Move(Vector3 movePosition, float speed)
        {
            movePosition.z = cachedTransform.position.z;
            cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, movePosition, Time.deltaTime * battleUnitData.moveSpeed * speed * BattleStage.Instance.WalkSpeedScale);
        }

        /// <summary>
        /// Fills currentAction for the next move and returns whether one was set. Progress starts
        /// at End, so a false result leaves the unit idle.
        /// </summary>
        public bool SetNewAction()
        {
            currentAction.progress = BattleAction.Progress.End;

            if (!BattleStage.Instance.isPVPStage)
            {
                // Skill roll: the draw must be below the base chance plus the unit's bonus. The
                // skill fields are set before the check, so SearchTargetUnit uses the skill's
                // targeting.
                bool isSkillChance = Util.Rand(0, 99) < DDVariable.DefaultSkillChance + battleUnitData.SkillActicationChance;

                currentAction.actionType = BattleAction.ActionType.Skill;
                currentAction.skill = battleUnitData.skill;
                currentAction.caster = this;
                currentAction.battleUnitData = battleUnitData;
                currentAction.campType = currentCamp;
                
                if (isSkillChance && battleUnitData.skill != null && SearchTargetUnit() != null)
                {
                    // The skill is cast from the unit's own front edge: the right edge for player
                    // units, the left edge for enemies.
                    skillActionPosition = new Vector3(((int)currentCamp == (int)CampType.Player ? rightXPos : leftXPos), cachedTransform.position.y, cachedTransform.position.z);
    
                    currentAction.remainFlyCount = 0;
                    currentAction.hitCount = battleUnitData.skill.hitCount;
                    currentAction.hitTime = battleUnitData.skill.hitTime;
                    currentAction.currentHit = 0;
                    currentAction.progress = BattleAction.Progress.Start;

                    return true;
                }

                // When no skill was chosen or the skill found no target, this falls back to a
                // basic attack. The skill is cleared so targeting uses the basic rules.
                currentAction.actionType = BattleAction.ActionType.Attack;
                currentAction.skill = null;

                if (SearchTargetUnit() != null)
                {
                    // A fly sequence in progress uses up one step. Otherwise a roll below the
                    // unit's Fly value starts a new sequence of DEFAULT_FLY_COUNT steps.
                    if (currentAction.isFlyAction)
                    {
                        currentAction.remainFlyCount--;
                    }
                    else if (Util.Rand(0, 99) < Mathf.FloorToInt(battleUnitData.Fly))
                    {
                        currentAction.remainFlyCount = BattleAction.DEFAULT_FLY_COUNT;
                    }

                    currentAction.progress = BattleAction.Progress.Start;
                    currentAction.hitCount = 1;
                    // A higher attack speed scale shortens the hit delay; a scale of 2 halves it.
                    currentAction.hitTime = DDVariable.DefaultAttackHitTime / BattleStage.Instance.AttackSpeedScale;
                    currentAction.currentHit = 0;

                    return true;
                }
            }
            else
            {
                // In PVP each action uses one recorded command, oldest first. An empty queue gives
                // no action.
                if (recordQueue.Count > 0)
                {
                    RecordData data = recordQueue.Dequeue();

                    currentAction.caster = this;
                    currentAction.battleUnitData = battleUnitData;
                    currentAction.campType = currentCamp;

                    // A skill command becomes a basic attack when the unit has no skill.
                    if (data.commandId == BattleStatus.Skill && battleUnitData.skill != null)
                    {
                        currentAction.actionType = BattleAction.ActionType.Skill;
                        currentAction.skill = battleUnitData.skill;
    
                        currentAction.remainFlyCount = 0;
                        currentAction.hitCount = battleUnitData.skill.hitCount;
                        currentAction.hitTime = battleUnitData.skill.hitTime;
                        currentAction.currentHit = 0;
                        currentAction.progress = BattleAction.Progress.Start;
    
                        skillActionPosition = new Vector3(((int)currentCamp == (int)CampType.Player ? rightXPos : leftXPos), cachedTransform.position.y, cachedTransform.position.z);
                        return true;
                    }
                    else
                    {
                        currentAction.actionType = BattleAction.ActionType.Attack;
                        currentAction.skill = null;

                        // Targets come from the record only, so a record without a target leaves
                        // the list empty.
                        targetUnits.Clear();
                        if (data.targetUnit != null)
                        {
                            targetUnits.Add(data.targetUnit);
                        }

                        currentAction.remainFlyCount = 0;
                        currentAction.progress = BattleAction.Progress.Start;

                        currentAction.hitCount = 1;
                        currentAction.hitTime = DDVariable.DefaultAttackHitTime / BattleStage.Instance.AttackSpeedScale;

                        currentAction.currentHit = 0;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Evasion happens only when the evasion roll succeeds and the accuracy roll then fails.
        /// Example: evasion 10 and accuracy 80 need a first draw of 15 or less, then a second draw
        /// above 85.
        /// </summary>
        public bool CheckEvasion(float accuracy)
        {
            if (Util.Rand(0, 99) <= battleUnitData.Evasion + 5f) // 회피 + 5% 추가
            {
                if (Util.Rand(0, 99) <= accuracy + 5f) // 명중 + 5% 추가
                {
                    return false;
                }
                else
                {
                    return true; // 회피성공
                }
            }
            return false;
        }

        /// <summary>
        /// One status object per type. ApplyStatus and RemoveStatus test the keys with bitwise AND,
        /// so one mask can address several statuses.
        /// </summary>
        Dictionary<EKUnitStatusType, EKUnitStatus> mEKStatusPool = new Dictionary<EKUnitStatusType, EKUnitStatus>();

        /// <summary>
        /// Clears and rebuilds every buff and debuff handler, then binds each one to this unit.
        /// </summary>
        protected virtual void _InitStatus()
        {
            mEKStatusPool.Clear();
            mEKStatusPool.Add(EKUnitStatusType.atk_up, new buff_Atk_up());
            mEKStatusPool.Add(EKUnitStatusType.def_up, new buff_Def_up());
            mEKStatusPool.Add(EKUnitStatusType.acc_up, new buff_Acc_up());
            mEKStatusPool.Add(EKUnitStatusType.evasion_up, new buff_Evasion_up());
            mEKStatusPool.Add(EKUnitStatusType.skillactication_up, new buff_Skillactication_up());
            mEKStatusPool.Add(EKUnitStatusType.fixeddamage_up, new buff_Fixeddamage_up());
            mEKStatusPool.Add(EKUnitStatusType.speed_up, new buff_Speed_up());

            mEKStatusPool.Add(EKUnitStatusType.atk_down, new debuff_Atk_down());
            mEKStatusPool.Add(EKUnitStatusType.def_down, new debuff_Def_down());
            mEKStatusPool.Add(EKUnitStatusType.acc_down, new debuff_Acc_down());
            mEKStatusPool.Add(EKUnitStatusType.evasion_down, new debuff_Evasion_down());
            mEKStatusPool.Add(EKUnitStatusType.skillactication_down, new debuff_Skillactication_down());
            mEKStatusPool.Add(EKUnitStatusType.fixeddamage_down, new debuff_Fixeddamage_down());
            mEKStatusPool.Add(EKUnitStatusType.speed_down, new debuff_Speed_down());
            mEKStatusPool.Add(EKUnitStatusType.posion, new debuff_Poison());
            mEKStatusPool.Add(EKUnitStatusType.stun, new debuff_Stun());

            foreach (EKUnitStatus status in mEKStatusPool.Values)
            {
                status.Init(this);
            }
        }

        /// <summary>
        /// Plays the attribute's hit effect and sound on this unit, mirrored on x for player units
        /// so it faces the other side. It then enters every status whose bit is in the attribute's
        /// status mask, passing the skill id.
        /// </summary>
        public void ApplyStatus(string skillId, EKSkillData.Attribute attribute)
        {
            if (attribute == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(attribute.hitEffect))
            {
                EffectObject effect = Singleton<EffectObjectPool>.Instance.ShowObject(attribute.hitEffect);
                if (effect != null)
                {
                    effect.cachedTransform.parent = BattleStage.Instance.Stage;


                    effect.cachedTransform.position = objectSize.CenterTransform != null ? objectSize.CenterTransform.position : centerPos;

                    Vector3 scale = effect.cachedTransform.localScale;
                    scale.x *= (int)currentCamp == (int)CampType.Player ? -1 : 1;
                    effect.cachedTransform.localScale = scale;

                    if (effect is SpineEffect)
                    {
                        ((SpineEffect)effect).PlayAnimation("animation", false, true);
                    }
                }
            }

            if (!string.IsNullOrEmpty(attribute.hitSound))
            {
                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, attribute.hitSound);
            }

            foreach (KeyValuePair<EKUnitStatusType, EKUnitStatus> item in mEKStatusPool)
            {
                if ((item.Key & attribute.actionData.statusType) != EKUnitStatusType.None)
                {
                    item.Value.Enter(skillId, attribute);
                }
            }
        }

        /// <summary>
        /// For each status in the mask, a non-empty skill id calls Out for that skill, and an empty
        /// id exits the status fully.
        /// </summary>
        public void RemoveStatus(EKUnitStatusType statusType, string skillId = "")
        {
            foreach (KeyValuePair<EKUnitStatusType, EKUnitStatus> item in mEKStatusPool)
            {
                if ((item.Key & statusType) != EKUnitStatusType.None)
                {
                    if (skillId != string.Empty)
                    {
                        item.Value.Out(skillId, true);
                    }
                    else
                    {
                        item.Value.Exit();
                    }
                }
            }
        }

        /// <summary>
        /// Exits all statuses, whatever their source.
        /// </summary>
        public void ExitStatus()
        {
            foreach (EKUnitStatus item in mEKStatusPool.Values)
            {
                item.Exit();
            }
        }

        /// <summary>
        /// Only one hit sequence runs at a time; starting a new one cancels the old one.
        /// </summary>
        public void StartHitAction(float hitTime, int hitCount, List<BattleUnit> targetUnits)
        {
            StopHitAction();
            hitActionCoroutine = StartCoroutine(_HitAction(hitTime, hitCount, targetUnits));
        }

        public void StopHitAction()
        {
            if (hitActionCoroutine != null)
            {
                StopCoroutine(hitActionCoroutine);
            }

            hitActionCoroutine = null;
        }

        private Coroutine hitActionCoroutine = null;
        /// <summary>
        /// Waits the given delay, then applies the hits. currentHit rises before each ApplyAction,
        /// so the first hit is seen as 1, which Damage uses to roll the critical value. Multi-hit
        /// actions wait HitDelayTime after every hit, and a hitCount of 0 applies nothing.
        /// </summary>
        private IEnumerator _HitAction(float delayTime, int hitCount, List<BattleUnit> targetUnits)
        {
            yield return new WaitForSeconds(delayTime);

            if (hitCount == 1)
            {
                currentAction.currentHit++;
                currentAction.ApplyAction(targetUnits);
            }
            else
            {
                for (int i = 0; i < hitCount; i++)
                {
                    currentAction.currentHit++;
                    currentAction.ApplyAction(targetUnits);
                    yield return new WaitForSeconds(DDVariable.HitDelayTime);
                }
            }

            hitActionCoroutine = null;
        }

        /// <summary>
        /// Resolves one hit of an action on this unit. Outside PVP the damage is computed and
        /// applied. In PVP only the sound and hit effect play, because HP changes come through the
        /// PVP hit commands; the camera shake runs in both cases.
        /// </summary>
        public void Damage(BattleAction battleAction, EKSkillData.Attribute attribute = null)
        {
            float drain = 0f;
            bool isByMaxHP = false;
            bool isWeekAttack = CheckWeekElemental(battleAction.caster.battleUnitData.Elemental);
            float damage = 1.0f;
            float powerRate = 1.0f;
            bool isCritical = false;

            string hitEffectID;
            string hitSoundID;

            hitEffectID = battleAction.caster.unitData.hitEffect;
            hitSoundID = "hit_basic";


            if (attribute != null)
            {
                hitEffectID = attribute.hitEffect;
                hitSoundID = attribute.hitSound;

                // Skill power plus the caster's skill damage bonus, as a rate: 150 + 10 gives 1.6.
                // Drain is the percent of damage returned to the caster.
                powerRate = (attribute.power + battleAction.caster.unit.SkillDamage) / 100f;
                drain = attribute.actionData.GetAttribute(BasicActionAttribute.Drain.ToString()) / 100f;

                isByMaxHP = attribute.actionData.GetAttribute(BasicActionAttribute.percent.ToString()) > 0;
            }

            // The base is attack raised by the fixed damage percent: 100 attack with 20 gives 120.
            // That is scaled by the per-target random multiplier, by DamageFixVal over defence
            // plus DamageEnemyReinfVal, by the elemental advantage on a weak target, and by the
            // power rate.
            if (!isByMaxHP)
            {
                damage = battleAction.caster.battleUnitData.Attack * (1.0f + battleAction.caster.battleUnitData.FixedDamage / 100.0f);

                // Only the first hit rolls. Later hits reuse the stored multiplier with isCritical
                // left false, so the CriDamage bonus and the critical effect come only on hit 1.
                if (battleAction.currentHit == 1)
                {
                    battleAction.SetCriticalValDic(this, Util.RandFloat(DDVariable.DamageRandMin, DDVariable.DamageRandMax));
                    isCritical = battleAction.GetCriticalValDic(this) > DDVariable.CriticalRange;
                }

                damage = damage * battleAction.GetCriticalValDic(this) * (DDVariable.DamageFixVal / (battleUnitData.Defence + DDVariable.DamageEnemyReinfVal)) * (isWeekAttack ? DDVariable.ElementalAdvantage : 1.0f) * powerRate;

                if (isCritical)
                {
                    damage *= 1f + (battleAction.caster.unit.CriDamage / 100f);
                }
            }
            else
            {
                // Percent attacks take a share of this unit's current HP.
                damage = battleUnitData.CurrentHP * powerRate;
            }

            // Damage is spread over the hits, and the last hit takes what remains: 100 over 3 hits
            // gives about 33.3 each. A hitCount of 0 counts as 1, and every hit deals at least 1.
            int hitCount = Mathf.Max(battleAction.hitCount, 1);
            if (battleAction.currentHit < battleAction.hitCount)
            {
                damage = damage / hitCount;
            }
            else
            {
                damage = damage - (damage / hitCount) * (hitCount - 1);
            }

            if (damage < 1)
            {
                damage = 1;
            }

            if (battleAction.skill != null && battleAction.skill.shakeCamera)
            {
                BattleStage.Instance.CameraShake(0.4f);
            }

            if (BattleStage.Instance.isPVPStage)
            {
                if (!String.IsNullOrEmpty(hitSoundID))
                {
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, hitSoundID);
                }

                if (!String.IsNullOrEmpty(hitEffectID))
                {
                    EffectObject effectObject = Singleton<EffectObjectPool>.Instance.ShowObject(hitEffectID);
                    if (effectObject != null)
                    {
                        effectObject.cachedTransform.parent = BattleStage.Instance.Stage;
                        effectObject.cachedTransform.position = objectSize.CenterTransform != null ? objectSize.CenterTransform.position : centerPos;

                        Vector3 scale = effectObject.cachedTransform.localScale;
                        scale.x *= (int)currentCamp == (int)CampType.Player ? -1 : 1;
                        effectObject.cachedTransform.localScale = scale;

                        if (effectObject is SpineEffect)
                        {
                            ((SpineEffect)effectObject).PlayAnimation("animation", false, true);
                        }
                    }
                }
            }
            else
            {
                // Drain heals the caster before the hit lands: 50 damage with 20 percent drain
                // gives 10 HP.
                if (drain > 0)
                {
                    battleAction.caster.Recovery(Mathf.FloorToInt(damage * drain), string.Empty, string.Empty);
                }


                Damage(Mathf.FloorToInt(damage), isWeekAttack, isCritical, hitSoundID, hitEffectID);

                if (OnHit != null)
                {
                    if (battleAction.currentHit == 1)
                    {
                        OnHit();
                    }
                }
            }
        }

        /// <summary>
        /// Applies damage to HP and shows the result. HP does not drop for immortal units on stages
        /// of type None. Outside PVP, HP at or below 0 kills the unit, except that player units on
        /// None stages stay at 0 without dying. In PVP only PVPDieCommand sets isDie.
        /// </summary>
        public void Damage(int damage, bool isWeekAttack, bool isCritical, string hitSoundID = "", string hitEffectID = "", bool playHitMotion = true)
        {
            if (!battleUnitData.UnitData.Immortality || BattleStage.Instance.stageData.stageType != StageType.None)
            {
                battleUnitData.CurrentHP = battleUnitData.CurrentHP - damage;
            }
            if (BattleStage.Instance.isPVPStage == false && battleUnitData.CurrentHP <= 0)
            {
                if (currentCamp == CampType.Player && BattleStage.Instance.stageData.stageType == StageType.None)
                {
                    battleUnitData.CurrentHP = 0;
                }
                else
                {
                    isDie = true;
                }
            }


            int diffDamage = 0;
            // Weak hits split the label: the part owed to the advantage shows as a separate extra
            // number. If 30 damage divided by the advantage floors to 20, the main label shows 20
            // and the extra label shows 10. HP has already taken the full amount. When the extra
            // part would be all of the damage, as for 1, no split is made.
            if (isWeekAttack)
            {
                diffDamage = Mathf.Max(1, damage - Mathf.FloorToInt(damage / DDVariable.ElementalAdvantage));

                if (damage <= diffDamage)
                {
                    diffDamage = 0;
                }

                damage = damage - diffDamage;
            }

            if (!string.IsNullOrEmpty(hitSoundID))
            {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, hitSoundID);
            }

            if (!string.IsNullOrEmpty(hitEffectID))
            {
                EffectObject effect = Singleton<EffectObjectPool>.Instance.ShowObject(hitEffectID, true);
                if (effect != null)
                {
                    effect.isAutoDestory = false;

                    effect.cachedTransform.parent = BattleStage.Instance.Stage;

                    effect.cachedTransform.position = objectSize.CenterTransform != null ? objectSize.CenterTransform.position : centerPos;

                    Vector3 scale = effect.cachedTransform.localScale;
                    scale.x *= (int)currentCamp == (int)CampType.Player ? -1 : 1;
                    effect.cachedTransform.localScale = scale;

                    if (effect is SpineEffect)
                    {
                        ((SpineEffect)effect).PlayAnimation("animation", false, true);
                    }
                }
            }

            if (isCritical)
            {
                {
                    // Critical marker 0.5 above the top anchor, with its own sound.
                    EffectObject effect = Singleton<EffectObjectPool>.Instance.ShowObject("critical", true);

                    effect.cachedTransform.parent = BattleStage.Instance.Stage;

                    Vector3 position = objectSize.TopTransform != null ? objectSize.TopTransform.position : centerPos;
                    position.y += 0.5f;
                    effect.cachedTransform.position = position;

                    effect.cachedTransform.localScale = Vector3.one;
                    if (effect is SpineEffect)
                    {
                        ((SpineEffect)effect).PlayAnimation("animation", false, true);
                    }

                    SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "hit_critical");
                }
            }

            if (BattleStage.Instance.isOnDamageEffect)
            {
                var waitTime = 0.0f;
                // Labels are spaced at least 0.2 s apart, with the delay capped at 0.2 s. With the
                // last label at 10.0, a hit at 10.05 waits 0.15 and sets the mark to 10.2. Another
                // hit at 10.1 waits the capped 0.2 and sets the mark to 10.3.
                if (m_lastDamageShowTime + 0.2f >= RealTime.time)
                {
                    waitTime = Mathf.Clamp((m_lastDamageShowTime + 0.2f) - RealTime.time, 0f, 0.2f);
                }
                m_lastDamageShowTime = RealTime.time + waitTime;

                var effect = Singleton<EffectObjectPool>.Instance.ShowObject(currentCamp == CampType.Player ? "DamageEffect" : "MonsterDamageEffect", true) as DamageEffect;
                {
                    effect.isAutoDestory = false;

                    effect.cachedTransform.parent = BattleStage.Instance.Stage;

                    effect.cachedTransform.position = objectSize.TopTransform != null ? objectSize.TopTransform.position : this.cachedTransform.position;
                    effect.cachedTransform.localScale = Vector3.one;
                    effect.StartDamageEffect(damage, waitTime);
                }

                if (diffDamage > 0)
                {
                    // The extra label sits at the upper right of the main label's estimated text
                    // bounds, a little higher and nearer the camera, and appears 0.1 s after it.
                    var bound = effect.damageText.GetEstimatedMeshBoundsForString(effect.damageText.text);

                    var effectExtra = Singleton<EffectObjectPool>.Instance.ShowObject("AddDamageEffect", true) as DamageEffect;
                    {
                        effectExtra.isAutoDestory = false;

                        effectExtra.cachedTransform.parent = BattleStage.Instance.Stage;

                        effectExtra.cachedTransform.position = new Vector3(effect.cachedTransform.position.x + bound.max.x, effect.cachedTransform.position.y + bound.max.y + 0.04f, effect.cachedTransform.position.z - 0.01f);
                        effectExtra.cachedTransform.localScale = Vector3.one;
                        effectExtra.StartDamageEffect(diffDamage, waitTime + 0.1f);
                    }
                }
            }

            // The hit tint is skipped while the unit is poisoned.
            if (!mEKStatusPool[EKUnitStatusType.posion].isEnter)
            {
                TemporaryColorChange(0.4f, 0.9f, 0.5f, 0.5f, 1f);
            }

            // A killing hit always sends the hit input, even when no hit motion is requested.
            if (playHitMotion || isDie)
            {
                CFSM.SendFSMMessage(this, FSM_INPUT.FSM_INPUT_ID_HIT);
            }

            _UpdateHPGauge();
            if (OnDamage != null)
            {
                OnDamage();
            }
        }

        /// <summary>
        /// Heals from an action. Normally the heal is the caster's attack times the power percent,
        /// floored: attack 200 at power 50 heals 100. Percent mode heals that share of this unit's
        /// max HP. Without an attribute the rate is 1, so the heal equals the caster's attack.
        /// </summary>
        public void Recovery(BattleAction battleAction, EKSkillData.Attribute attribute)
        {
            bool isByMaxHP = false;
            int recovery = 1;
            float powerRate = 1.0f;

            string hitEffectID = string.Empty;
            string hitSoundID = string.Empty;

            if (attribute != null)
            {
                hitEffectID = attribute.hitEffect;
                hitSoundID = attribute.hitSound;

                powerRate = attribute.power / 100.0f;

                isByMaxHP = attribute.actionData.GetAttribute(BasicActionAttribute.percent.ToString()) > 0;
            }


            if (!isByMaxHP)
            {
                recovery = Mathf.FloorToInt(battleAction.caster.battleUnitData.Attack * powerRate);
            }
            else
            {
                recovery = Mathf.FloorToInt(battleUnitData.HP * (attribute.power / 100.0f));
            }

            Recovery(recovery, hitSoundID, hitEffectID);
        }

        /// <summary>
        /// Adds HP capped at max and plays the optional sound and effect. The recovery label shares
        /// the 0.2 s spacing with damage labels, so heals and hits never overlap.
        /// </summary>
        public void Recovery(int recovery, string hitSoundID = "", string hitEffectID = "")
        {
            battleUnitData.CurrentHP = Mathf.Min(battleUnitData.CurrentHP + recovery, battleUnitData.HP);

            if (!string.IsNullOrEmpty(hitSoundID))
            {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, hitSoundID);
            }

            if (!string.IsNullOrEmpty(hitEffectID))
            {
                EffectObject effect = Singleton<EffectObjectPool>.Instance.ShowObject(hitEffectID, true);
                if (effect != null)
                {
                    effect.isAutoDestory = false;
                    effect.cachedTransform.parent = BattleStage.Instance.Stage;


                    effect.cachedTransform.position = objectSize.CenterTransform != null ? objectSize.CenterTransform.position : centerPos;

                    Vector3 scale = effect.cachedTransform.localScale;
                    scale.x *= (int)currentCamp == (int)CampType.Player ? -1 : 1;
                    effect.cachedTransform.localScale = scale;

                    if (effect is SpineEffect)
                    {
                        ((SpineEffect)effect).PlayAnimation("animation", false, true);
                    }
                }
            }

            if (BattleStage.Instance.isOnDamageEffect)
            {
                var waitTime = 0.0f;
                if (m_lastDamageShowTime + 0.2f >= RealTime.time)
                {
                    waitTime = Mathf.Clamp((m_lastDamageShowTime + 0.2f) - RealTime.time, 0f, 0.2f);
                }
                m_lastDamageShowTime = RealTime.time + waitTime;

                var effect = Singleton<EffectObjectPool>.Instance.ShowObject("RecoveryEffect", true) as DamageEffect;
                {
                    effect.cachedTransform.parent = BattleStage.Instance.Stage;

                    effect.cachedTransform.position = objectSize.TopTransform != null ? objectSize.TopTransform.position : this.cachedTransform.position;
                    effect.cachedTransform.localScale = Vector3.one;
                    effect.StartDamageEffect(recovery, waitTime);
                }
            }

            _UpdateHPGauge();
        }

        /// <summary>
        /// Plays the miss sound and effect above the unit; HP is unchanged.
        /// </summary>
        public void Miss()
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "miss");
            SpineEffect missEffect = Singleton<EffectObjectPool>.Instance.ShowObject("miss", BattleStage.Instance.Stage, objectSize.TopTransform != null ? objectSize.TopTransform.position : cachedTransform.position, true) as SpineEffect;
            if (missEffect != null)
            {
                missEffect.isAutoDestory = false;
                missEffect.PlayAnimation("animation", false, true);
            }
        }

        private void _UpdateHPGauge()
        {

        }

        /// <summary>
        /// True when an attacker of the given element has the advantage over this unit. Water beats
        /// Fire, Fire beats Wind, Wind beats Earth and Earth beats Water. Dark beats all four of
        /// those, Light beats Dark, and the four basic elements beat Light. Example: a Fire
        /// defender against a Water attacker gives true. A unit without an element is never weak.
        /// </summary>
        public bool CheckWeekElemental(Elemental elemental)
        {
            switch (battleUnitData.Elemental)
            {
                case Elemental.Fire:
                    return (elemental == Elemental.Water || elemental == Elemental.Dark);
                case Elemental.Wind:
                    return (elemental == Elemental.Fire || elemental == Elemental.Dark);
                case Elemental.Earth:
                    return (elemental == Elemental.Wind || elemental == Elemental.Dark);
                case Elemental.Water:
                    return (elemental == Elemental.Earth || elemental == Elemental.Dark);
                case Elemental.Light:
                    return (elemental == Elemental.Water || elemental == Elemental.Fire || elemental == Elemental.Wind || elemental == Elemental.Earth);
                case Elemental.Dark:
                    return (elemental == Elemental.Light);
            }

            return false;
        }


        #region PVP Actions
        /// <summary>
        /// Marks the unit dead, then plays the recorded hits.
        /// </summary>
        public void PVPDieCommand(int damage, bool isWeekAttack, bool isCritical, int hitCount)
        {
            isDie = true;
            PVPHitCommand(damage, isWeekAttack, isCritical, hitCount);
        }

        public void PVPHitCommand(int damage, bool isWeekAttack, bool isCritical, int hitCount)
        {
            StartCoroutine(_PVPHitCommand(damage, isWeekAttack, isCritical, hitCount));
        }

        /// <summary>
        /// Plays a recorded result. A single hit applies the damage, or a miss when it is 0 or
        /// less. Several hits split the damage by flooring and give the rest to the last hit: 100
        /// over 3 gives 33, 33, 34. Multi-hit steps are skipped while the unit is inactive, and
        /// HitDelayTime passes after each step.
        /// </summary>
        private IEnumerator _PVPHitCommand(int damage, bool isWeekAttack, bool isCritical, int hitCount)
        {
            if (hitCount == 1)
            {
                if (damage > 0)
                {
                    Damage(damage, isWeekAttack, isCritical);
                }
                else
                {
                    Miss();
                }
            }
            else
            {

                int divDamage = Mathf.FloorToInt((float)damage / hitCount);

                for (int i = 0; i < hitCount; i++)
                {
                    if (i == hitCount - 1)
                    {
                        if(isActive)
                        {
                            if (damage > 0)
                                Damage(damage - divDamage * i, isWeekAttack, isCritical);
                            else
                                Miss();
                        }
                    }
                    else
                    {
                        if(isActive)
                        {
                            if(damage > 0)
                                Damage(divDamage, isWeekAttack, isCritical);
                            else
                                Miss();
                        }
                    }

                    yield return new WaitForSeconds(DDVariable.HitDelayTime);
                }
            }
        }

        /// <summary>
        /// 명령 Queue에 저장
        /// </summary>
        public void AddPVPActionCommand(RecordData recordData)
        {
            recordQueue.Enqueue(recordData);
        }

        /// <summary>
        /// FIFO of recorded PVP commands. AddPVPActionCommand fills it, SetNewAction uses one per
        /// action, AvailableAction counts it and _InitData clears it.
        /// </summary>
        public Queue<RecordData> recordQueue = new Queue<RecordData>();
        #endregion

        /// <summary>
        /// Keeps a visible head icon above the unit, at the same x and 0.12 above the top anchor.
        /// </summary>
        protected override void _UpdateZPos()
        {
            base._UpdateZPos();

            if (objectSize != null && statusHeadEffect != null && statusHeadEffect.isShow)
            {
                Vector3 position = objectSize.TopTransform != null ? objectSize.TopTransform.position : cachedTransform.position;
                position.x = cachedTransform.position.x;
                position.y += 0.12f;
                statusHeadEffect.cachedTransform.position = position;
            }
        }
    }
}
