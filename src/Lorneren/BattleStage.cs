/*
 * Keeps one active battle field, reached through a cached singleton, and drives it with a single
 * stage coroutine that each flow step stops and replaces. A normal wave passes through
 * _RequestWave, whose reply is dropped if the stage changed or the game ended, then _OnBattleInfo,
 * then _WaveRoutine, which spawns the monsters. Units report leaving the field to CheckBattleEnd,
 * which clears the wave or ends the run. After a clear, _NextWave asks again with the killed
 * indexes. Camp boosts per stat live in m_params, tick in Update and pause with isPause, while PvP
 * replays RecordManager lines on a timed loop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lorneren
{
    /// <summary>
    /// The battle field of the Lobby scene. It shows the placed dragons, asks the server for each wave
    /// (DDUser.StageStart, then DDUser.StageEnd with the killed monsters, whose reply carries the next
    /// wave), spawns the wave's monsters and lets the units fight through their own state machines.
    /// Status drives the units: Move walks them in place while the background scrolls, Battle lets
    /// them act, BattleEnd and PVPReady keep them idle.
    /// </summary>
    public class BattleStage : MonoBehaviour
    {
        /// <summary>
        /// Changed only through SetStatus, which raises OnChangeStatus on every call, even when the
        /// status is the same.
        /// </summary>
        public enum Status
        {
            None,
            Move,
            Battle,
            BattleEnd,
            PVPReady,
            PVPBattle,
        }

        /// <summary>
        /// One monster of a wave as the battle info describes it, with what it drops when killed.
        /// </summary>
        public class AppearUnit
        {
            /// <summary>
            /// Position in the wave's monster list; the enemy unit is spawned under this index and
            /// _WaveClear reports kills back by it.
            /// </summary>
            public int index;
            public int monsterId;
            public bool isBoss;
            public int exp;
            public int dropGold;
            public int dropDiamond;
            /// <summary>
            /// Defaults to 1 when the battle info leaves it out.
            /// </summary>
            public int boxType;
            /// <summary>
            /// Replaced by the monster's items list when the reply has one; otherwise stays empty.
            /// </summary>
            public List<int> dropItems = new List<int>();
        }

        private static BattleStage s_instance;
        public static BattleStage Instance
        {
            get
            {
                // Awake normally fills this; if Instance is read first, a scene search finds the
                // field and keeps it.
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType(typeof(BattleStage)) as BattleStage;
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Goes through Instance, so asking may itself run the scene search.
        /// </summary>
        public static bool HasInstance
        {
            get { return Instance != null; }
        }

        public event Action<Status> OnChangeStatus;
        /// <summary>
        /// Raised by _GameOver with the stage that was being played.
        /// </summary>
        public event Action<StageData> OnGameOver;
        /// <summary>
        /// Raised once the entry scroll of _EnterStageRoutine ends, before a normal stage asks for
        /// its first wave.
        /// </summary>
        public event Action OnStageChangeComplete;
        /// <summary>
        /// Raised by _WaveClear after the wave's monsters are gone, before the next wave is
        /// requested.
        /// </summary>
        public event Action OnStageEnd;

        /// <summary>
        /// Parent of spawned units and the object CameraShake moves; Awake falls back to this
        /// transform.
        /// </summary>
        public Transform Stage;
        public Transform centerPos;
        public Transform playerAreaStartPos;
        public Transform playerAreaCenterPos;
        public Transform playerAreaEndPos;
        public Transform enemyAreaStartPos;
        public Transform enemyAreaCenterPos;
        public Transform enemyAreaEndPos;
        /// <summary>
        /// Slot i holds placed dragon i; RespawnPlayerBattleUnit ignores indexes past its length.
        /// </summary>
        public Transform[] playerFormations = new Transform[0];
        /// <summary>
        /// Monsters and PvP enemies take slot i modulo the length, so with 3 slots, unit 3 stands
        /// on slot 0 too.
        /// </summary>
        public Transform[] enemyFormations = new Transform[0];
        public BattleBGManager BGManager;
        public ADObject adObj;
        public CaptureDragon captureDragon;
        public CaptureItem captureItem;

        public float attackDistance = 0.1f;
        /// <summary>
        /// Distance handed to BGManager.MoveObject for the stage entry scroll and for each wave
        /// scroll.
        /// </summary>
        public float moveDistance = 6f;
        /// <summary>
        /// Seconds between a wave clear and the request for the next wave.
        /// </summary>
        public float waveDelayTime = 1f;
        /// <summary>
        /// Wait after an attack or skill record in a PvP replay; hit and death records wait half of
        /// it.
        /// </summary>
        public float pvpRecordTime = 0.5f;

        public bool isOnDamageEffect = true;
        public bool isOnDropItem = true;
        public bool isOnHpGauge = false;

        /// <summary>
        /// Keyed by slot index; _GetBattleUnit creates each entry once, and it is then shown and
        /// hidden again across waves and matches.
        /// </summary>
        public Dictionary<int, BattleUnit> playerUnits = new Dictionary<int, BattleUnit>();
        public Dictionary<int, BattleUnit> enemyUnits = new Dictionary<int, BattleUnit>();
        /// <summary>
        /// Hidden and emptied by _HideDropItems at each new wave, stage change, run start and run
        /// end.
        /// </summary>
        public List<SpineEffect> dropItems = new List<SpineEffect>();

        public StageData stageData { get; private set; }
        public Status currentStatus { get; private set; }
        public int wave { get; private set; }
        /// <summary>
        /// Set when a wave is cleared or the game is over; reset when a Battle or PVPBattle status
        /// starts.
        /// </summary>
        public bool stageEnd { get; private set; }
        /// <summary>
        /// While true, late wave replies are dropped and CheckLivePlayerUnit does not resume a
        /// waiting wave.
        /// </summary>
        public bool gameOver { get; private set; }
        public bool isOnTutorial { get; private set; }
        /// <summary>
        /// Holds the current PvP replay; cleared on stage change and scene teardown.
        /// </summary>
        public RecordManager recordManager { get; private set; }

        private bool m_isPause = false;
        /// <summary>
        /// Setting it pauses or resumes every unit and camp boost at once; Update stops ticking
        /// boosts, and units spawned while paused start paused.
        /// </summary>
        public bool isPause
        {
            get { return m_isPause; }
            set
            {
                m_isPause = value;
                foreach (BattleUnit unit in _AllUnits())
                {
                    unit.SetPause(value);
                }
                foreach (Dictionary<EKUnitStatusType, param_Base> camp in m_params.Values)
                {
                    foreach (param_Base param in camp.Values)
                    {
                        param.SetPause(value);
                    }
                }
            }
        }

        public bool isPVPStage
        {
            get { return stageData != null && stageData.isPVP; }
        }

        /// <summary>
        /// PvP and other stages read separate speed scales from DDVariable.
        /// </summary>
        public float WalkSpeedScale
        {
            get { return isPVPStage ? DDVariable.WalkSpeedScale_PVP : DDVariable.WalkSpeedScale; }
        }

        public float AttackSpeedScale
        {
            get { return isPVPStage ? DDVariable.AttackSpeedScale_PVP : DDVariable.AttackSpeedScale; }
        }

        public CaptureDragon.CaptureStatus captureStatus
        {
            get { return captureDragon != null ? captureDragon.captureStatus : CaptureDragon.CaptureStatus.None; }
        }

        /// <summary>
        /// Counts only units that still carry appear info, so units hidden by HideEnemyUnit drop
        /// out; 120.5 and 80.7 HP floor to 201.
        /// </summary>
        public int enemyMaxHP
        {
            get
            {
                float hp = 0f;
                foreach (BattleUnit unit in enemyUnits.Values)
                {
                    if (unit.appearInfo != null && unit.battleUnitData != null)
                        hp += unit.battleUnitData.HP;
                }
                return Mathf.FloorToInt(hp);
            }
        }

        /// <summary>
        /// Dead units add nothing, and each live unit adds at least zero, so overkill on one unit
        /// cannot lower the others' total.
        /// </summary>
        public int enemyCurrentHP
        {
            get
            {
                float hp = 0f;
                foreach (BattleUnit unit in enemyUnits.Values)
                {
                    if (unit.appearInfo != null && unit.battleUnitData != null && !unit.isDie)
                        hp += Mathf.Max(0f, unit.battleUnitData.CurrentHP);
                }
                return Mathf.FloorToInt(hp);
            }
        }

        // Camp-wide boosts (param_*), one per stat for each camp; GetBuffPower reads their power.
        private Dictionary<TObject.CampType, Dictionary<EKUnitStatusType, param_Base>> m_params = new Dictionary<TObject.CampType, Dictionary<EKUnitStatusType, param_Base>>();
        /// <summary>
        /// Monsters of the current wave, rebuilt by _SetAppearUnits before each _WaveRoutine spawns
        /// them.
        /// </summary>
        private List<AppearUnit> m_appearUnits = new List<AppearUnit>();
        /// <summary>
        /// Guards the event hooks, so StartGame subscribes once and _DetachEvents unsubscribes
        /// once.
        /// </summary>
        private bool m_isStarted = false;
        /// <summary>
        /// Set when a normal-stage wave has no dragon able to fight; CheckLivePlayerUnit turns it
        /// back into Battle.
        /// </summary>
        private bool m_waitLivePlayer = false;
        private bool m_isFriendlyPVP = false;
        /// <summary>
        /// Passed to the colosseum result popup; -1 when the match result carries none.
        /// </summary>
        private int m_bettingBonus = -1;
        /// <summary>
        /// Wild dragon of the current wave; 0 means none appears.
        /// </summary>
        private int m_captureDragonID = 0;
        /// <summary>
        /// Rest position of Stage that every camera shake returns to.
        /// </summary>
        private Vector3 m_stagePosition;
        /// <summary>
        /// At most one stage routine is tracked; each flow step starts its routine after
        /// _StopStage, and routines clear this themselves once done.
        /// </summary>
        private Coroutine m_stageCoroutine;
        private Coroutine m_shakeCoroutine;

        void Awake()
        {
            // Claims the singleton slot directly; OnDestroy releases it only while it still points
            // here.
            s_instance = this;
            if (Stage == null)
            {
                Stage = transform;
            }
            // Saved after the Stage fallback, so shakes restore the right object's position.
            m_stagePosition = Stage.localPosition;

            // Both camps get their boosts here, before any skill or item can reach ApplySkillBuff
            // or GetBuffPower.
            _InitParams(TObject.CampType.Player);
            _InitParams(TObject.CampType.Enemy);
        }

        void OnDestroy()
        {
            _DetachEvents();
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        void Update()
        {
            if (m_isPause)
            {
                return;
            }

            // Only boosts that have been entered tick; the others are left untouched.
            foreach (Dictionary<EKUnitStatusType, param_Base> camp in m_params.Values)
            {
                foreach (param_Base param in camp.Values)
                {
                    if (param.isEnter)
                    {
                        param.Update();
                    }
                }
            }
        }

        void _InitParams(TObject.CampType campType)
        {
            // One boost object per stat; ApplySkillBuff also tests these keys as flags.
            Dictionary<EKUnitStatusType, param_Base> camp = new Dictionary<EKUnitStatusType, param_Base>();
            camp.Add(EKUnitStatusType.atk_up, new param_Atk_up());
            camp.Add(EKUnitStatusType.def_up, new param_Def_up());
            camp.Add(EKUnitStatusType.acc_up, new param_Acc_up());
            camp.Add(EKUnitStatusType.evasion_up, new param_Evasion_up());
            camp.Add(EKUnitStatusType.skillactication_up, new param_Skillactication_up());
            camp.Add(EKUnitStatusType.fixeddamage_up, new param_Fixeddamage_up());
            camp.Add(EKUnitStatusType.speed_up, new param_Speed_up());
            foreach (param_Base param in camp.Values)
            {
                param.Init(campType);
            }
            // Uses the indexer, so a second call for a camp replaces its boosts instead of
            // throwing.
            m_params[campType] = camp;
        }

        /// <summary>
        /// Ends every boost of both camps; run whenever a stage, run or match starts over, so no
        /// boost carries into the next fight.
        /// </summary>
        void _ExitParams()
        {
            foreach (Dictionary<EKUnitStatusType, param_Base> camp in m_params.Values)
            {
                foreach (param_Base param in camp.Values)
                {
                    param.Exit();
                }
            }
        }

        void SetStatus(Status status)
        {
            currentStatus = status;
            if (status == Status.Battle || status == Status.PVPBattle)
            {
                stageEnd = false;
            }

            if (OnChangeStatus != null)
            {
                OnChangeStatus(status);
            }
        }

        #region Stage flow

        /// <summary>
        /// Shows a stage behind the title: the field and the saved team standing, no wave, no server call.
        /// </summary>
        public void ShowTitle(StageData stage)
        {
            if (stage == null)
            {
                return;
            }

            // Stops routines but leaves units as they are; no events are hooked yet, since
            // StartGame has not run.
            _StopStage();
            stageData = stage;
            wave = 0;
            gameOver = false;
            SetStatus(Status.BattleEnd);
        }

        /// <summary>
        /// Enters play (TitleUI.GoGame): the placed dragons take the field and the current stage starts.
        /// </summary>
        public void StartGame()
        {
            // Subscriptions happen once; later StartGame calls only respawn the team and restart
            // the stage.
            if (!m_isStarted)
            {
                m_isStarted = true;
                DDUser.Instance.OnChangeDispositionDragon += DDUser_OnChangeDispositionDragon;
                UI_Singleton<StageUI>.Instance.OnChangeStage += StageUI_OnChangeStage;
                UI_Singleton<PvpUI>.Instance.OnMatched += PVPStart;
            }

            // A stage set by ShowTitle is kept; otherwise the user's current stage is loaded, and
            // with no row nothing starts.
            if (stageData == null)
            {
                stageData = StageTable.GetData(DDUser.Instance.CurrentStageID);
            }
            if (stageData == null)
            {
                return;
            }

            RespawnPlayerUnit();
            _EnterStage();
        }

        void StageUI_OnChangeStage(StageData stage)
        {
            if (stage == null)
            {
                return;
            }

            // The old stage's routine, monsters, drops and replay go first, so nothing left over
            // counts in the new stage's first wave.
            _StopStage();
            HideEnemyUnit();
            _HideDropItems();
            stageData = stage;
            recordManager = null;
            RespawnPlayerUnit();
            _EnterStage();
        }

        void DDUser_OnChangeDispositionDragon(int index, Unit unit)
        {
            // In a PvP match the field shows the recorded teams, not the placed dragons.
            if (isPVPStage && currentStatus == Status.PVPBattle)
            {
                return;
            }

            // A placed, swapped or removed dragon updates its slot at once, and a normal wave that
            // waited for a fighter resumes.
            RespawnPlayerBattleUnit(index, unit);
            CheckLivePlayerUnit();
        }

        void _EnterStage()
        {
            _StopStage();
            // Wave restarts at 0, so the first reply, or offline wave 1, numbers waves from the
            // start.
            wave = 0;
            gameOver = false;
            _ExitParams();
            m_stageCoroutine = StartCoroutine(_EnterStageRoutine());
        }

        IEnumerator _EnterStageRoutine()
        {
            SetStatus(Status.Move);
            // Waits for the background scroll; with no BGManager the wait ends at once.
            yield return _MoveBG();

            SetStatus(isPVPStage ? Status.PVPReady : Status.BattleEnd);
            // Cleared before the events, so a handler that starts a new routine does not lose its
            // reference afterwards.
            m_stageCoroutine = null;

            if (OnStageChangeComplete != null)
            {
                OnStageChangeComplete();
            }

            // Gold dungeon and tower wait for BattleStart, the colosseum for a match; a normal stage
            // runs its waves at once.
            if (!isPVPStage && stageData.stageType == StageType.None)
            {
                // null asks for the first wave, through StageStart when a server is used.
                _RequestWave(null);
            }
        }

        /// <summary>
        /// Starts a gold dungeon or tower run: the team takes the field at full HP and the first wave is
        /// asked for.
        /// </summary>
        public void BattleStart()
        {
            // Boosts end and enemies and drops leave before the team respawns, so the run begins
            // on an empty field.
            _StopStage();
            _ExitParams();
            HideEnemyUnit();
            _HideDropItems();
            wave = 0;
            gameOver = false;
            RespawnPlayerUnit();
            // Status stays as it is until the reply's wave routine sets Move.
            _RequestWave(null);
        }

        /// <summary>
        /// Leaves a finished run (result popup closed): monsters go, the team stands ready again.
        /// </summary>
        public void BattleEnd()
        {
            // _StopStage also cancels a pending next-wave delay, so a run closed mid-delay sends
            // no StageEnd.
            _StopStage();
            _ExitParams();
            HideEnemyUnit();
            _HideDropItems();
            gameOver = false;
            RespawnPlayerUnit();
            SetStatus(Status.BattleEnd);
        }

        /// <summary>
        /// Stops every running stage routine and leaves the field as it is.
        /// </summary>
        void _StopStage()
        {
            if (m_stageCoroutine != null)
            {
                StopCoroutine(m_stageCoroutine);
                m_stageCoroutine = null;
            }
            // A wave that waited for a dragon is abandoned along with the routine.
            m_waitLivePlayer = false;

            // The wild dragon leaves with the stage; the ad object stays only while its popup is
            // open.
            if (captureDragon != null && captureDragon.gameObject.activeSelf)
            {
                captureDragon.Hide();
            }
            if (adObj != null && adObj.isShow && !adObj.isShowADPopup)
            {
                adObj.Hide();
            }
        }

        /// <summary>
        /// StageStart for the first wave, StageEnd with the killed monsters for the next one; both
        /// replies carry the battle info of the wave to fight.
        /// </summary>
        void _RequestWave(int[] killedMonstersIndex)
        {
            // Captured so that a reply for a stage the player has since left is dropped instead of
            // spawning into the new one.
            int stageId = stageData.id;
            Action<JSONObject> callback = (battleInfo) =>
            {
                // gameOver also drops replies that arrive after the run ended.
                if (stageData != null && stageData.id == stageId && !gameOver)
                {
                    _OnBattleInfo(battleInfo);
                }
            };

            // Offline, the callback runs at once with no battle info, and _SetAppearUnits builds
            // the wave from the stage row.
            if (!Config.isServer)
            {
                callback(null);
            }
            else if (killedMonstersIndex == null)
            {
                DDUser.StageStart(stageId, callback);
            }
            else
            {
                // The killed indexes, sorted by _WaveClear, go with the request for the following
                // wave.
                DDUser.StageEnd(killedMonstersIndex, callback);
            }
        }

        void _OnBattleInfo(JSONObject battleInfo)
        {
            _SetAppearUnits(battleInfo);
            // The server's wave number wins, and offline the count goes up by one. This must come
            // after _SetAppearUnits, which reads the previous wave to place the boss.
            wave = (battleInfo != null && battleInfo.Get("wave") != null) ? battleInfo.GetInt("wave") : wave + 1;
            // Without battle info or the field, no wild dragon appears.
            m_captureDragonID = battleInfo != null ? battleInfo.GetInt("captureDragonId", 0) : 0;

            // Stops any routine still tracked before the wave routine replaces it.
            _StopStage();
            m_stageCoroutine = StartCoroutine(_WaveRoutine());
        }

        /// <summary>
        /// The wave's monsters come from the battle info; without one (offline) from the stage row,
        /// with its boss on every MaxWave-th wave.
        /// </summary>
        void _SetAppearUnits(JSONObject battleInfo)
        {
            // Cleared first, so a wave never inherits the previous wave's monsters.
            m_appearUnits.Clear();

            if (battleInfo != null && battleInfo.Get("monsters") != null)
            {
                List<JSONObject> monsters = battleInfo.GetJSONList("monsters");
                for (int i = 0; i < monsters.Count; i++)
                {
                    AppearUnit appearUnit = new AppearUnit();
                    // index follows the reply's list order, which is what StageEnd later names as
                    // killed.
                    appearUnit.index = i;
                    appearUnit.monsterId = monsters[i].GetInt("monsterId");
                    appearUnit.isBoss = monsters[i].GetBoolean("isBoss", false);
                    appearUnit.exp = monsters[i].GetInt("exp", 0);
                    appearUnit.dropGold = monsters[i].GetInt("gold", 0);
                    appearUnit.dropDiamond = monsters[i].GetInt("diamond", 0);
                    // Missing fields mean no exp, gold or diamond, box type 1 and no items.
                    appearUnit.boxType = monsters[i].GetInt("boxType", 1);
                    if (monsters[i].Get("items") != null)
                    {
                        appearUnit.dropItems = monsters[i].GetIntList("items");
                    }
                    m_appearUnits.Add(appearUnit);
                }
                return;
            }

            // wave is not advanced yet, so wave + 1 is the wave being built.
            int nextWave = wave + 1;
            // With MaxWave 5, waves 5, 10, 15 and so on are boss waves; a zero BossID or MaxWave
            // means no boss wave.
            bool isBossWave = stageData.BossID != 0 && stageData.MaxWave > 0 && nextWave % stageData.MaxWave == 0;
            if (isBossWave)
            {
                // A boss wave holds the boss alone, at index 0.
                AppearUnit boss = new AppearUnit();
                boss.monsterId = stageData.BossID;
                boss.isBoss = true;
                m_appearUnits.Add(boss);
            }
            else
            {
                // Every other wave fields all monsters of the stage row, in order.
                for (int i = 0; i < stageData.MonsterIDs.Count; i++)
                {
                    AppearUnit appearUnit = new AppearUnit();
                    appearUnit.index = i;
                    appearUnit.monsterId = stageData.MonsterIDs[i];
                    m_appearUnits.Add(appearUnit);
                }
            }
        }

        IEnumerator _WaveRoutine()
        {
            // The previous wave's drops and monsters leave before the scroll.
            _HideDropItems();
            HideEnemyUnit();

            SetStatus(Status.Move);
            yield return _MoveBG();

            // Monsters appear only after the scroll has ended.
            _SpawnEnemyUnits();

            // The wild dragon appears at the enemy center only when the wave names one and the
            // scene has both objects.
            if (m_captureDragonID != 0 && captureDragon != null && enemyAreaCenterPos != null)
            {
                captureDragon.Appear(DragonTable.GetData(m_captureDragonID), enemyAreaCenterPos.position);
            }

            // Cleared once the wave is on the field; from here on, _StopStage no longer stops this
            // routine.
            m_stageCoroutine = null;

            // With no dragon able to fight, a run is over; a normal wave waits until one is placed.
            if (_HasLiveUnit(playerUnits))
            {
                // Battle lets the units' own state machines start fighting.
                SetStatus(Status.Battle);
            }
            else if (stageData.stageType == StageType.Gold || stageData.stageType == StageType.Infinity)
            {
                _GameOver();
            }
            else
            {
                m_waitLivePlayer = true;
                SetStatus(Status.BattleEnd);
            }

            // A dragon that has appeared becomes catchable a second later; CheckItemUse allows
            // capture items only from then.
            if (captureDragon != null && captureDragon.captureStatus == CaptureDragon.CaptureStatus.Appear)
            {
                yield return new WaitForSeconds(1f);
                captureDragon.Ready();
            }
        }

        IEnumerator _MoveBG()
        {
            // No BGManager means no scroll and no wait.
            bool isMoveEnd = BGManager == null;
            if (BGManager != null)
            {
                // The callback sets the local flag that the loop below checks each frame.
                BGManager.MoveObject(moveDistance, () => { isMoveEnd = true; });
            }

            while (!isMoveEnd)
            {
                yield return null;
            }
        }

        void _SpawnEnemyUnits()
        {
            for (int i = 0; i < m_appearUnits.Count; i++)
            {
                AppearUnit appearUnit = m_appearUnits[i];
                MonsterData monsterData = MonsterTable.GetData(appearUnit.monsterId);
                // Monsters missing from the table, or a scene with no enemy slots, are skipped,
                // and their index stays unused.
                if (monsterData == null || enemyFormations.Length == 0)
                {
                    continue;
                }

                // Enemy unit i is reused across waves; when a wave has fewer monsters, the higher
                // units stay hidden from the last HideEnemyUnit.
                BattleUnit battleUnit = _GetBattleUnit(enemyUnits, i, "Enemy");
                Transform formation = enemyFormations[i % enemyFormations.Length];
                // Appear info first: the unit's battle data reads isBoss when it is built.
                battleUnit.SetAppearInfo(appearUnit);
                // Each monster gets a fresh Unit built from its table row and its index.
                battleUnit.ShowObject(new Unit(monsterData, i), null, TObject.CampType.Enemy, formation, formation.position);
                if (m_isPause)
                {
                    battleUnit.SetPause(true);
                }
            }
        }

        BattleUnit _GetBattleUnit(Dictionary<int, BattleUnit> units, int index, string name)
        {
            BattleUnit battleUnit;
            // A destroyed unit, which Unity compares as null, is replaced just like a missing one.
            if (!units.TryGetValue(index, out battleUnit) || battleUnit == null)
            {
                battleUnit = BattleUnit.Create(Stage);
                battleUnit.gameObject.name = string.Format("{0}_{1}", name, index);
                units[index] = battleUnit;
                // Only player units report damage here, hooked once on creation, so the handler is
                // never added twice.
                if (units == playerUnits)
                {
                    BattleUnit owner = battleUnit;
                    owner.OnDamage += () => { _CheckPlayerDeath(owner); };
                }
            }
            return battleUnit;
        }

        /// <summary>
        /// On a normal stage a dragon's HP stays on its Unit and stops at 0 (BattleUnit.Damage); there the
        /// dragon dies through the server (Unit.onDeath) and leaves the field until it is revived.
        /// </summary>
        void _CheckPlayerDeath(BattleUnit battleUnit)
        {
            // PvP, gold dungeon and tower fights leave death to the units' own flow.
            if (isPVPStage || stageData == null || stageData.stageType != StageType.None)
            {
                return;
            }

            Unit unit = battleUnit.unit;
            // Only a living unit at 0 HP or less dies here, so further hits at 0 do not report the
            // death again.
            if (unit != null && unit.lifeStatus == Unit.LifeStatus.alive && battleUnit.battleUnitData.CurrentHP <= 0)
            {
                unit.onDeath();
                // Hiding the unit later reaches CheckBattleEnd through its hide state.
                CFSM.SendFSMMessage(battleUnit, FSM_INPUT.FSM_INPUT_ID_HIDE);
            }
        }

        /// <summary>
        /// An empty camp counts as having no unit that can fight.
        /// </summary>
        bool _HasLiveUnit(Dictionary<int, BattleUnit> units)
        {
            foreach (BattleUnit unit in units.Values)
            {
                if (unit.isAvailableTarget)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lazy; callers must not add units while looping, because changing either dictionary
        /// mid-loop throws.
        /// </summary>
        IEnumerable<BattleUnit> _AllUnits()
        {
            foreach (BattleUnit unit in playerUnits.Values)
            {
                yield return unit;
            }
            foreach (BattleUnit unit in enemyUnits.Values)
            {
                yield return unit;
            }
        }

        /// <summary>
        /// Called by a unit's hide state once it has left the field (died or was taken away).
        /// </summary>
        public void CheckBattleEnd(BattleUnit battleUnit)
        {
            // PvP replays and non-battle states ignore hides, so units hidden by stage changes or
            // wave cleanup do not clear a wave.
            if (isPVPStage || currentStatus != Status.Battle)
            {
                return;
            }

            if (battleUnit.currentCamp == TObject.CampType.Enemy)
            {
                if (!_HasLiveUnit(enemyUnits))
                {
                    _WaveClear();
                }
            }
            else if (!_HasLiveUnit(playerUnits))
            {
                // Gold dungeon and tower runs end here; a normal stage pauses until a dragon is
                // placed or revived.
                if (stageData.stageType == StageType.Gold || stageData.stageType == StageType.Infinity)
                {
                    _GameOver();
                }
                else
                {
                    m_waitLivePlayer = true;
                    SetStatus(Status.BattleEnd);
                }
            }
        }

        void _WaveClear()
        {
            // stageEnd and BattleEnd come first, so further hides in the same clear stop at
            // CheckBattleEnd's early return.
            stageEnd = true;
            SetStatus(Status.BattleEnd);

            if (OnStageEnd != null)
            {
                OnStageEnd();
            }

            // Every dragon still standing recovers a little after the wave (BattleUnit.HealingUnit).
            foreach (BattleUnit unit in playerUnits.Values)
            {
                if (unit.isAvailableTarget)
                {
                    unit.HealingUnit();
                }
            }

            List<int> killed = new List<int>();
            // A kill means the unit still carries appear info and is dead; units that were only
            // hidden are not reported.
            foreach (BattleUnit unit in enemyUnits.Values)
            {
                if (unit.appearInfo != null && unit.isDie)
                {
                    killed.Add(unit.appearInfo.index);
                }
            }
            // Dictionary order is not fixed, so kills seen as 2, 0, 1 are sent as 0, 1, 2.
            killed.Sort();

            // Also hides the wild dragon and the ad object before the delay starts.
            _StopStage();
            m_stageCoroutine = StartCoroutine(_NextWave(killed.ToArray()));
        }

        IEnumerator _NextWave(int[] killedMonstersIndex)
        {
            // If _StopStage stops this routine during the delay, the next wave is never requested.
            yield return new WaitForSeconds(waveDelayTime);

            m_stageCoroutine = null;
            _RequestWave(killedMonstersIndex);
        }

        void _GameOver()
        {
            _StopStage();
            // Set before OnGameOver, so handlers and late replies both see the run as over.
            gameOver = true;
            stageEnd = true;
            SetStatus(Status.BattleEnd);

            if (OnGameOver != null)
            {
                OnGameOver(stageData);
            }
        }

        /// <summary>
        /// True while some placed dragon can fight; a wave that waited for one goes on.
        /// </summary>
        public bool CheckLivePlayerUnit()
        {
            bool isLive = _HasLiveUnit(playerUnits);
            // Resumes only a wave that was waiting; otherwise it just reports.
            if (isLive && m_waitLivePlayer && !gameOver)
            {
                m_waitLivePlayer = false;
                SetStatus(Status.Battle);
            }
            return isLive;
        }

        void _HideDropItems()
        {
            for (int i = 0; i < dropItems.Count; i++)
            {
                if (dropItems[i] != null)
                {
                    dropItems[i].HideObject();
                }
            }
            // Cleared even of null entries, so the list never grows across waves.
            dropItems.Clear();
        }

        public void DestoryBattleScene()
        {
            _DetachEvents();
            _StopStage();
            // Stops every coroutine on this object, camera shake included, not just the stage
            // routine.
            StopAllCoroutines();
            _ExitParams();
            _HideDropItems();
            foreach (BattleUnit unit in _AllUnits())
            {
                if (unit.enabled)
                {
                    unit.HideObject();
                }
            }
            if (BGManager != null)
            {
                BGManager.StopObject();
                BGManager.HideEffectMapObject();
            }
            recordManager = null;
            SetStatus(Status.None);
        }

        void _DetachEvents()
        {
            // Nothing to remove if StartGame never hooked the events, and a second call does
            // nothing.
            if (!m_isStarted)
            {
                return;
            }

            m_isStarted = false;
            // Each source may already be gone during scene teardown, so each one is checked before
            // unhooking.
            if (DDUser.Instance != null)
            {
                DDUser.Instance.OnChangeDispositionDragon -= DDUser_OnChangeDispositionDragon;
            }
            if (UI_Singleton<StageUI>.HasInstance)
            {
                UI_Singleton<StageUI>.Instance.OnChangeStage -= StageUI_OnChangeStage;
            }
            if (UI_Singleton<PvpUI>.HasInstance)
            {
                UI_Singleton<PvpUI>.Instance.OnMatched -= PVPStart;
            }
        }

        #endregion

        #region Units

        /// <summary>
        /// Puts a placed dragon on its formation slot, or takes the slot's unit away when unit is null.
        /// </summary>
        public void RespawnPlayerBattleUnit(int index, Unit unit)
        {
            // Slots outside the formations are ignored, for placing and removing alike.
            if (index < 0 || index >= playerFormations.Length)
            {
                return;
            }

            if (unit == null)
            {
                BattleUnit oldUnit;
                // Removing hides the unit but keeps it in the dictionary for reuse.
                if (playerUnits.TryGetValue(index, out oldUnit) && oldUnit != null && oldUnit.enabled)
                {
                    oldUnit.HideObject();
                }
                return;
            }

            BattleUnit battleUnit = _GetBattleUnit(playerUnits, index, "Player");
            battleUnit.ShowObject(unit, TObject.CampType.Player, playerFormations[index]);
            if (m_isPause)
            {
                battleUnit.SetPause(true);
            }
        }

        /// <summary>
        /// Shows the player's placed dragons again (after a PvP match or a run), each on its slot.
        /// </summary>
        public void RespawnPlayerUnit()
        {
            // Slots without a placed dragon get null, which hides whatever stood there.
            Dictionary<int, Unit> dragons = DDUser.Instance.DispositionDragons;
            for (int i = 0; i < playerFormations.Length; i++)
            {
                Unit unit = null;
                if (dragons != null)
                {
                    dragons.TryGetValue(i, out unit);
                }

                RespawnPlayerBattleUnit(i, unit);
            }
        }

        public void HideEnemyUnit()
        {
            foreach (BattleUnit unit in enemyUnits.Values)
            {
                // Appear info is cleared even on units already hidden, so enemyMaxHP and
                // _WaveClear ignore them.
                unit.SetAppearInfo(null);
                if (unit.enabled)
                {
                    unit.HideObject();
                }
            }
        }

        public void ShowStatusMessage(TObject.CampType campType, EKUnitStatusMessage.MessageType messageType)
        {
            foreach (BattleUnit unit in _GetCampUnits(campType).Values)
            {
                if (unit.isActive && unit.statusMessage != null)
                {
                    unit.statusMessage.ShowMessage(messageType);
                }
            }
        }

        public void CameraShake(float time)
        {
            // A new shake replaces a running one; since each shake restores the saved rest
            // position, overlapping shakes do not drift.
            if (m_shakeCoroutine != null)
            {
                StopCoroutine(m_shakeCoroutine);
            }
            m_shakeCoroutine = StartCoroutine(_CameraShake(time));
        }

        IEnumerator _CameraShake(float time)
        {
            float timer = 0f;
            while (timer < time)
            {
                timer += Time.deltaTime;
                // Offsets of up to 0.03 on x and y, rolled again each frame around the rest
                // position.
                Stage.localPosition = m_stagePosition + new Vector3(UnityEngine.Random.Range(-0.03f, 0.03f), UnityEngine.Random.Range(-0.03f, 0.03f), 0f);
                yield return null;
            }
            Stage.localPosition = m_stagePosition;
            m_shakeCoroutine = null;
        }

        public void ADEggShow()
        {
            if (adObj != null)
            {
                adObj.Show(adObj.startPosition, adObj.endPosition);
            }
        }

        #endregion

        #region Targets and camp buffs

        Dictionary<int, BattleUnit> _GetCampUnits(TObject.CampType campType)
        {
            if (campType == TObject.CampType.Player)
            {
                return playerUnits;
            }
            if (campType == TObject.CampType.Enemy)
            {
                return enemyUnits;
            }
            // Any other camp gets an empty dictionary, so lookups for it find no units.
            return new Dictionary<int, BattleUnit>();
        }

        static TObject.CampType _GetOpponent(TObject.CampType campType)
        {
            // Anything not Player counts as facing Player.
            return campType == TObject.CampType.Player ? TObject.CampType.Enemy : TObject.CampType.Player;
        }

        /// <summary>
        /// Target of a normal attack: the nearest opponent on the ground.
        /// </summary>
        public List<BattleUnit> GetTargetUnit(BattleUnit caster)
        {
            List<BattleUnit> targets = new List<BattleUnit>();
            BattleUnit target = null;
            float minDistance = float.MaxValue;
            foreach (BattleUnit unit in _GetCampUnits(_GetOpponent(caster.currentCamp)).Values)
            {
                // A flying unit is never the target of a normal attack.
                if (!unit.isAvailableTarget || unit.isFlying)
                {
                    continue;
                }

                float distance = Vector3.Distance(unit.cachedTransform.position, caster.cachedTransform.position);
                // Strictly less, so on a tie the first unit in dictionary order stays the target.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    target = unit;
                }
            }

            if (target != null)
            {
                targets.Add(target);
            }
            // Holds zero or one unit; empty when no grounded opponent can be hit.
            return targets;
        }

        /// <summary>
        /// Targets of a skill: the opponents for the Enemy group, the caster's own camp otherwise;
        /// targetCount of them (all when 0). isRandom false (searching where to walk) takes the nearest.
        /// </summary>
        public List<BattleUnit> GetTargetUnit(BattleUnit caster, EKTargetInfo targetInfo, bool isRandom = true)
        {
            // Only the Enemy group means opponents; every other group targets the caster's own
            // camp.
            TObject.CampType campType = targetInfo.targetGroup == EKTargetGroup.Enemy ? _GetOpponent(caster.currentCamp) : caster.currentCamp;
            return _GetTargetUnits(campType, targetInfo, isRandom, caster);
        }

        public List<BattleUnit> GetTargetUnit(TObject.CampType casterCamp, EKTargetInfo targetInfo)
        {
            // With no caster the pick is always random.
            TObject.CampType campType = targetInfo.targetGroup == EKTargetGroup.Enemy ? _GetOpponent(casterCamp) : casterCamp;
            return _GetTargetUnits(campType, targetInfo, true, null);
        }

        List<BattleUnit> _GetTargetUnits(TObject.CampType campType, EKTargetInfo targetInfo, bool isRandom, BattleUnit caster)
        {
            List<BattleUnit> targets = new List<BattleUnit>();
            foreach (BattleUnit unit in _GetCampUnits(campType).Values)
            {
                if (unit.isAvailableTarget)
                {
                    targets.Add(unit);
                }
            }

            // Random order, made by swapping each position with one drawn from the rest; without a
            // caster there is no distance to sort by.
            if (isRandom || caster == null)
            {
                for (int i = 0; i < targets.Count - 1; i++)
                {
                    int j = Util.Rand(i, targets.Count - 1);
                    BattleUnit temp = targets[i];
                    targets[i] = targets[j];
                    targets[j] = temp;
                }
            }
            else
            {
                Vector3 position = caster.cachedTransform.position;
                // Nearest first, measured from where the caster stands at the time of the call.
                targets.Sort((a, b) => Vector3.Distance(a.cachedTransform.position, position).CompareTo(Vector3.Distance(b.cachedTransform.position, position)));
            }

            // Keeps the first targetCount; with targetCount 2 of 5 candidates, 3 are removed,
            // while 0 or a count of 5 or more keeps all.
            if (0 < targetInfo.targetCount && targetInfo.targetCount < targets.Count)
            {
                targets.RemoveRange(targetInfo.targetCount, targets.Count - targetInfo.targetCount);
            }
            return targets;
        }

        public float GetBuffPower(TObject.CampType campType, EKUnitStatusType statusType)
        {
            Dictionary<EKUnitStatusType, param_Base> camp;
            param_Base param;
            // An unknown camp or stat gives 0, meaning no boost.
            if (m_params.TryGetValue(campType, out camp) && camp.TryGetValue(statusType, out param))
            {
                return param.power;
            }
            return 0f;
        }

        /// <summary>
        /// A Param skill attribute boosts a whole camp: every camp boost whose status the action names.
        /// </summary>
        public void ApplySkillBuff(string skillId, TObject.CampType campType, EKSkillData.Attribute attribute)
        {
            Dictionary<EKUnitStatusType, param_Base> camp;
            if (attribute == null || attribute.actionData == null || !m_params.TryGetValue(campType, out camp))
            {
                return;
            }

            foreach (KeyValuePair<EKUnitStatusType, param_Base> item in camp)
            {
                // Statuses are tested as flags, so one action naming both atk_up and def_up enters
                // both boosts.
                if ((item.Key & attribute.actionData.statusType) != EKUnitStatusType.None)
                {
                    item.Value.Enter(skillId, attribute);
                }
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// Whether an item may be used now: in PvP only PvP items, a capture item only while a dragon
        /// waits to be caught.
        /// </summary>
        public bool CheckItemUse(ItemData itemData)
        {
            if (itemData == null)
            {
                return false;
            }
            // In PvP, an item not marked PvpValid is refused before its type is checked.
            if (isPVPStage && !itemData.PvpValid)
            {
                return false;
            }
            if (itemData.itemType == ItemType.Capture)
            {
                // Allowed only in the Ready state that _WaveRoutine sets a second after the dragon
                // appears.
                return captureStatus == CaptureDragon.CaptureStatus.Ready;
            }
            return true;
        }

        /// <summary>
        /// The battle side of an item use: the net falls on the wild dragon, a skill item boosts the
        /// team for SubValue seconds with the action its BuffType names.
        /// </summary>
        public void ItemUse(ItemData itemData, bool isSuccess)
        {
            if (itemData == null)
            {
                return;
            }

            switch (itemData.itemType)
            {
                case ItemType.Capture:
                    if (captureItem != null && captureDragon != null)
                    {
                        // isSuccess decides the outcome that CaptureItem plays on the wild dragon.
                        captureItem.Capture(isSuccess, captureDragon);
                    }
                    break;

                case ItemType.SkillUseConsumable:
                case ItemType.CashSkillUseConsumable:
                    // A failed use, or an item without BuffType, changes nothing in battle.
                    if (isSuccess && !string.IsNullOrEmpty(itemData.BuffType))
                    {
                        EKSkillData.Attribute attribute = new EKSkillData.Attribute(itemData.BuffType, 100, itemData.Value, itemData.SubValue, EKApplyType.Time);
                        // The item id forms the skill id, so item 12 enters boosts as item_12,
                        // always on the player camp.
                        ApplySkillBuff(string.Format("item_{0}", itemData.id), TObject.CampType.Player, attribute);
                    }
                    break;
            }
        }

        #endregion

        #region Tutorial

        public void Tutorial_StartTutorial()
        {
            isOnTutorial = true;
        }

        public void Tutorial_EndTutorial()
        {
            isOnTutorial = false;
        }

        public void Tutorial_ShowHPPotionIcon()
        {
            // Only active dragons show or hide the potion icon.
            foreach (BattleUnit unit in playerUnits.Values)
            {
                if (unit.isActive)
                {
                    unit.ShowStatusHeadEffect(BattleUnit.StatusHeadEffectType.Potion);
                }
            }
        }

        public void Tutorial_HPPotionUse()
        {
            foreach (BattleUnit unit in playerUnits.Values)
            {
                if (unit.isActive)
                {
                    unit.HideStatusHeadEffect(BattleUnit.StatusHeadEffectType.Potion);
                }
            }
        }

        #endregion

        #region PVP

        /// <summary>
        /// Replays a colosseum match: result.records is the server's record (RecordManager.SetData);
        /// without it the local "recorddata" is played. result.friendly picks the result popup.
        /// </summary>
        public void PVPStart(JSONObject result)
        {
            // A null result gives no server records, the non-friendly popup and no betting bonus.
            List<List<object>> records = (result != null && result.Get("records") != null) ? result.GetList<List<object>>("records") : null;
            m_isFriendlyPVP = result != null && result.GetBoolean("friendly", false);
            m_bettingBonus = result != null ? result.GetInt("bettingBonus", -1) : -1;

            _StopStage();
            _ExitParams();
            _HideDropItems();
            HideEnemyUnit();
            // The placed dragons step aside, and their slots are reused by the recorded player
            // team.
            foreach (BattleUnit unit in playerUnits.Values)
            {
                if (unit.enabled)
                {
                    unit.HideObject();
                }
            }

            // Built before spawning, because both teams' line-ups come from it.
            recordManager = new RecordManager(records);
            _SpawnPVPUnits(recordManager.playerInfo, playerUnits, playerFormations, TObject.CampType.Player);
            _SpawnPVPUnits(recordManager.enemyInfo, enemyUnits, enemyFormations, TObject.CampType.Enemy);

            m_stageCoroutine = StartCoroutine(_PVPReplay());
        }

        void _SpawnPVPUnits(PlayerInfo info, Dictionary<int, BattleUnit> units, Transform[] formations, TObject.CampType campType)
        {
            // A team without equipped units, or with no slots, spawns nobody.
            if (info.equipUnit == null || formations.Length == 0)
            {
                return;
            }

            for (int i = 0; i < info.equipUnit.Length; i++)
            {
                // Dragons missing from the table are skipped; the rest keep their recorded index,
                // so record lines still find them.
                DragonData dragonData = DragonTable.GetData(info.equipUnit[i]);
                if (dragonData == null)
                {
                    continue;
                }

                BattleUnit battleUnit = _GetBattleUnit(units, i, campType.ToString());
                Transform formation = formations[i % formations.Length];
                // equipUnitEnchant and equipSoul are read at the same index, so they must be at
                // least as long as equipUnit.
                battleUnit.ShowObject(new Unit(dragonData, i, info.equipUnitEnchant[i]), info.equipSoul[i], campType, formation, formation.position);
            }
        }

        IEnumerator _PVPReplay()
        {
            SetStatus(Status.PVPReady);
            // One second in PVPReady before the replay begins.
            yield return new WaitForSeconds(1f);

            SetStatus(Status.PVPBattle);

            // Read returns null at the end of the record; each line may pause the loop.
            RecordData recordData = recordManager.Read();
            while (recordData != null)
            {
                float waitTime = _PlayRecord(recordData);
                if (0f < waitTime)
                {
                    yield return new WaitForSeconds(waitTime);
                }
                recordData = recordManager.Read();
            }

            // A short pause after the last line before the result popup.
            yield return new WaitForSeconds(1.5f);
            m_stageCoroutine = null;
            SetStatus(Status.BattleEnd);

            if (m_isFriendlyPVP)
            {
                PopupUI.ShowPopup(PopupType.ColosseumFriendlyResultPopup);
            }
            else
            {
                PopupUI.ShowPopup(PopupType.ColosseumResultPopup, new ColosseumResultPopupData(m_bettingBonus));
            }
        }

        /// <summary>
        /// Plays one record line; returns how long the replay waits before the next line.
        /// </summary>
        float _PlayRecord(RecordData recordData)
        {
            // HP changes go to the RecordManager and take no replay time.
            if (recordData.commandId == BattleStatus.ChangeHP)
            {
                recordManager.ChangeHP(recordData);
                return 0f;
            }

            BattleUnit unit = _GetRecordUnit(recordData.playTeam, recordData.unitIndex);
            // A line naming a unit not on the field is skipped without delay.
            if (unit == null)
            {
                return 0f;
            }

            switch (recordData.commandId)
            {
                case BattleStatus.Attacking:
                case BattleStatus.Skill:
                    // Read() reuses one record object, so the queued command is a copy.
                    RecordData command = recordData.Clone();
                    // The target stays null when the record names no valid team or index.
                    command.SetTargetUnit(_GetRecordUnit(recordData.targetTeam, recordData.targetIndex));
                    unit.AddPVPActionCommand(command);
                    return pvpRecordTime;
                case BattleStatus.Hitted:
                    // Hitted, CriHitted and MultiHitted differ only in the critical flag and the
                    // hit count they pass on.
                    unit.PVPHitCommand(recordData.damage, recordData.isWeekAttack, false, 1);
                    return pvpRecordTime * 0.5f;
                case BattleStatus.CriHitted:
                    unit.PVPHitCommand(recordData.damage, recordData.isWeekAttack, true, 1);
                    return pvpRecordTime * 0.5f;
                case BattleStatus.MultiHitted:
                    unit.PVPHitCommand(recordData.damage, recordData.isWeekAttack, false, recordData.hitCount);
                    return pvpRecordTime * 0.5f;
                case BattleStatus.Dead:
                    unit.PVPDieCommand(recordData.damage, recordData.isWeekAttack, false, 1);
                    return pvpRecordTime * 0.5f;
            }
            // Other commands are ignored and do not delay the replay.
            return 0f;
        }

        BattleUnit _GetRecordUnit(string team, int index)
        {
            // A null or empty team, or a negative index, names no unit.
            if (string.IsNullOrEmpty(team) || index < 0)
            {
                return null;
            }

            // A team equal to recordManager.playerTeam maps to the player units; any other team
            // maps to the enemies.
            BattleUnit unit;
            (team == recordManager.playerTeam ? playerUnits : enemyUnits).TryGetValue(index, out unit);
            return unit;
        }

        /// <summary>
        /// After the result popup: the enemy team leaves, the player's own dragons come back, and a running tutorial
        /// shows the step its match moved it to.
        /// </summary>
        public void PVPEnd()
        {
            _StopStage();
            HideEnemyUnit();
            RespawnPlayerUnit();
            // PVPReady rather than PVPBattle, so placed-dragon changes reach the field again in
            // DDUser_OnChangeDispositionDragon.
            SetStatus(Status.PVPReady);
            TutorialManager.Instance.ShowTutorialPopup();
        }

        #endregion
    }
}
