/*
 * Models a skill as a key, localized names and a list of Attribute parts. Each part ties an action
 * key to a success rate, power, cost, apply type, targeting and hit assets. Every Init call
 * appends one Attribute built from the same row, so several rows for one key yield a multi-part
 * skill. Skill-wide fields such as actionObject come only from the first row, while hitCount,
 * hitTime, shakeCamera and the name come from the last. Properties like actionType, hitEffect and
 * targetInfo read the first part, and action details are looked up in EKActionTable on each
 * access, so that table must be loaded for them to resolve.
 */
using System;
using System.Collections.Generic;
using CytaVan;


public class EKSkillData : Entity
{
    /// <summary>
    /// 스킬 이름
    /// </summary>
    public string[] m_name;

    /// <summary>
    /// Grows by one entry per Init or Update call and is only cleared in the constructor.
    /// </summary>
    private List<Attribute> mAttributes = new List<Attribute>();

    /// <summary>
    /// One part of a skill, built either from a JSON row or directly from values through the long
    /// constructor.
    /// </summary>
    public class Attribute : Entity
    {
        /// <summary>
        /// 액션 키
        /// </summary>
        public string actionKey { get; private set; }

        /// <summary>
        /// 행동 데이터
        /// </summary>
        public EKActionData actionData
        {
            get
            {
                // Resolved through the static action table on every read, so it returns null until
                // that table holds actionKey, and it reflects later reloads.
                return EKActionTable.GetData(actionKey);
            }
        }

        /// <summary>
        /// 행동 타입
        /// </summary>
        public EKActionType actionType
        {
            get
            {
                if(actionData != null)
                {
                    return actionData.actionType;
                }

                // None when the action key does not resolve.
                return EKActionType.None;
            }
        }
        /// <summary>
        /// 행동 상태 체크
        /// </summary>
        public bool CheckStatusType(EKUnitStatusType statusType)
        {
            // True when the action's flag set shares any bit with the argument, so passing several
            // OR-ed statuses matches if any one of them is set.
            if (actionData != null && (actionData.statusType & statusType) != 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 성공률
        /// </summary>
        private CSecureVar<int> se_successRate = new CSecureVar<int>();
        public int successRate
        {
            get
            {
                return se_successRate.Get();
            }
            private set
            {
                se_successRate.Set(value);
            }
        }

        /// <summary>
        /// 행동 영향력
        /// </summary>
        private CSecureVar<float> se_Power = new CSecureVar<float>();
        public float power
        {
            get
            {
                return se_Power.Get();
            }
            private set
            {
                se_Power.Set(value);
            }
        }
        /// <summary>
        /// 행당 영향력 값 적용 타입 (Plus/Multiple)
        /// </summary>
        public EKApplyType applyType { get; private set; }
        /// <summary>
        /// 타겟 정보
        /// </summary>
        private EKTargetInfo mTargetInfo = new EKTargetInfo(EKTargetGroup.Enemy, EKTargetType.Random, 1);
        /// <summary>
        /// The setter swaps the instance, while SetInfo in the constructors and Init mutates the
        /// current one in place.
        /// </summary>
        public EKTargetInfo targetInfo
        {
            get
            {
                return mTargetInfo;
            }
            set
            {
                mTargetInfo = value;
            }
        }
        /// <summary>
        /// 스킬 사용 코스트
        /// </summary>
        public CSecureVar<int> se_applyPower = new CSecureVar<int>();
        public int applyPower
        {
            get
            {
                return se_applyPower.Get();
            }
            private set
            {
                se_applyPower.Set(value);
            }
        }
        /// <summary>
        /// 스킬 피격 이펙트 온라인 키
        /// </summary>
        public string hitEffect { get; private set; }
        /// <summary>
        /// 스킬 피격 사운드 온라인 키
        /// </summary>
        public string hitSound { get; private set; }

        /// <summary>
        /// 스킬 설명
        /// </summary>
        public string[] m_desc;

        public string descript
        {
            get
            {
                // Indexed by the current language, so the array must hold LangType.OutOfIndex entries.
                return m_desc[(int)LangPack.langType];
            }
        }

        public Attribute(JSONObject data = null) : base(null)
        {
            // Sized to one slot per language before Init writes into it. With null data the slots
            // stay null and descript returns null.
            m_desc = new string[(int)LangPack.LangType.OutOfIndex];
            Init(data);
        }

        public Attribute(string actionKey, int successRate, float power, int applyPower, EKApplyType applyType, EKTargetGroup targetGroup = EKTargetGroup.Enemy, EKTargetType targetType = EKTargetType.Random, int targetCount = 1, string hitEffect = "", string hitSound = "") : base(null)
        {
            m_desc = new string[(int)LangPack.LangType.OutOfIndex];
            // Filled with empty strings so descript does not return null for an attribute built
            // from values.
            for (int i = 0; i < m_desc.Length; ++i) m_desc[i] = string.Empty;
            this.actionKey = actionKey;
            this.successRate = successRate;
            this.power = power;
            this.applyPower = applyPower;
            this.applyType = applyType;
            this.hitEffect = hitEffect;
            this.hitSound = hitSound;
            // Mutates the default Enemy/Random/1 target created by the field initializer.
            targetInfo.SetInfo(targetGroup, targetType, targetCount);
        }

        public override void Init(JSONObject data)
        {
            if(data != null)
            {
                // Each language tries three column spellings in order. For KOR these are
                // decript_kor, then decript_Kor, then decript_KOR, and a language with none of
                // them gets an empty string.
                for (LangPack.LangType lang = LangPack.LangType.KOR; lang < LangPack.LangType.OutOfIndex; ++lang)
                {
                    if (data.Get(string.Format("decript_{0}", lang.ToString().ToLower())) != null)
                    {
                        // Literal backslash-n pairs in the cell become real line breaks, and [.]
                        // becomes a comma.
                        m_desc[(int)lang] = data.GetString(string.Format("decript_{0}", lang.ToString().ToLower())).Replace(@"\n", "\n").Replace("[.]", ",");
                    }
                    else if (data.Get(string.Format("decript_{0}{1}", lang.ToString().Substring(0, 1).ToUpper(), lang.ToString().Substring(1).ToLower())) != null)
                    {
                        m_desc[(int)lang] = data.GetString(string.Format("decript_{0}{1}", lang.ToString().Substring(0, 1).ToUpper(), lang.ToString().Substring(1).ToLower())).Replace(@"\n", "\n").Replace("[.]", ",");
                    }
                    else if (data.Get(string.Format("decript_{0}", lang.ToString())) != null)
                    {
                        m_desc[(int)lang] = data.GetString(string.Format("decript_{0}", lang.ToString())).Replace(@"\n", "\n").Replace("[.]", ",");
                    }
                    else
                    {
                        m_desc[(int)lang] = string.Empty;
                    }
                }

                actionKey = data.GetString("action");
                successRate = data.GetInt("successRate");
                power = data.GetFloat("power");
                applyPower = data.GetInt("applyPower");
                // A missing, empty or single-space cell is treated as None before parsing.
                string apply = data.GetString("applyType", "None");
                if (apply == string.Empty || apply == null || apply == " ")
                {
                    apply = "None";
                }
                applyType = Util.Parse<EKApplyType>(apply);


                string groupString = data.GetString("targetGroup", "None");
                if (groupString == string.Empty || groupString == null || groupString == " ")
                {
                    groupString = "None";
                }
                EKTargetGroup targetGroup = Util.Parse<EKTargetGroup>(groupString);

                string typeStirng = data.GetString("targetType", "None");
                if (typeStirng == string.Empty || typeStirng == null || typeStirng == " ")
                {
                    typeStirng = "None";
                }
                EKTargetType targetType = Util.Parse<EKTargetType>(typeStirng);

                int targetCount = data.GetInt("targetCount");
                // Group, type and count replace the current target values in place.
                targetInfo.SetInfo(targetGroup, targetType, targetCount);
                hitEffect = data.GetString("hitEffect");
                hitSound = data.GetString("hitSound");

            }
        }

        public override void Update(JSONObject data)
        {
            // Update re-reads the whole row, overwriting every field.
            Init(data);
        }
    }

    /// <summary>
    /// 스킬 키
    /// </summary>
    public string key { get; private set; }
    /// <summary>
    /// 스킬 이름
    /// </summary>
    public string name
    {
        get
        {
            // Indexed by the current language, so a skill built without data has a null name.
            return m_name[(int)LangPack.langType];
        }
    }

    /// <summary>
    /// 재강화에 대한 스킬 설명
    /// </summary>
    /// <param name="reinforcement"></param>
    /// <returns></returns>
    public string GetDescript(int reinforcement)
    {
        System.Text.StringBuilder strb = new System.Text.StringBuilder();

        for (int i = 0; i < attributes.Count; ++i)
        {
            if(i != 0) strb.Append("\n");
            // Each part's description is a format string in which {0} takes successRate, {1} power
            // and {2} applyPower. For example, "{0}% to deal {1}" with 30 and 2 gives "30% to deal
            // 2". The parts are joined with line breaks.
            strb.Append(string.Format(attributes[i].descript, attributes[i].successRate, attributes[i].power, attributes[i].applyPower));
        }

        return strb.ToString();
    }
    /// <summary>
    /// 행동 타입
    /// </summary>
    public EKActionType actionType
    {
        get
        {
            // A skill's action type is that of its first part, or None when it has no parts.
            if (attributes.Count > 0)
            {
                return attributes[0].actionType;
            }

            return EKActionType.None;
        }
    }
    /// <summary>
    /// 속성 (스킬 데이터, Appliy Mode)
    /// </summary>
    public List<Attribute> attributes => mAttributes;
    /// <summary>
    /// 연출 오브젝트
    /// </summary>
    public string actionObject { get; private set; }
    /// <summary>
    /// 발동 이펙트 온라인 키
    /// </summary>
    public string actionEffect { get; private set; }
    /// <summary>
    /// 발동 사운드 온라인 키
    /// </summary>
    public string actionSound { get; private set; }
    /// <summary>
    /// 피격에서 재생되는 피격 이펙트 온라인 키
    /// </summary>
    public string hitEffect
    {
        get
        {
            if (attributes.Count > 0)
            {
                return attributes[0].hitEffect;
            }
            
            return string.Empty;
        }
    }
    /// <summary>
    /// 피격 사운드
    /// </summary>
    public string hitSound
    {
        get
        {
            if (attributes.Count > 0)
            {
                return attributes[0].hitSound;
            }

            return string.Empty;
        }
    }
    /// <summary>
    /// 카메라 진동 효과 여부
    /// </summary>
    public bool shakeCamera { get; private set; }

    /// <summary>
    /// 히트 횟수 (피격 이펙트 횟수)
    /// </summary>
    public int hitCount { get; private set; }
    /// <summary>
    /// 히트 시간 (액션 AnimationLength 나누어 일정시간에 hitCount 만큼 실행)
    /// </summary>
    public float hitTime { get; private set; }
    /// <summary>
    /// 타겟 정보
    /// </summary>
    public EKTargetInfo targetInfo
    {
        get
        {
            // Returns null, not a default target, when the skill has no parts, so callers must
            // check for it.
            if (attributes.Count > 0)
            {
                return attributes[0].targetInfo;
            }

            return null;
        }
    }

    /// <summary>
    /// 스킬 아이콘 파일명
    /// </summary>
    public string IconFileName { get; protected set; }

    /// <summary>
    /// The base is passed null so it does not call Init before m_name is allocated. Init then runs
    /// here once the array exists.
    /// </summary>
    public EKSkillData(JSONObject data = null) : base(null)
    {
        mAttributes.Clear();
        m_name = new string[(int)LangPack.LangType.OutOfIndex];

        Init(data);
    }

    public override void Init(JSONObject data)
    {
        if (data != null)
        {
            key = data.GetString("key");

            // Uses the same three-spelling lookup and escape handling as the Attribute
            // descriptions, applied to name_ columns.
            for (LangPack.LangType lang = LangPack.LangType.KOR; lang < LangPack.LangType.OutOfIndex; ++lang)
            {
                if (data.Get(string.Format("name_{0}", lang.ToString().ToLower())) != null)
                {
                    m_name[(int)lang] = data.GetString(string.Format("name_{0}", lang.ToString().ToLower())).Replace(@"\n", "\n").Replace("[.]", ",");
                }
                else if (data.Get(string.Format("name_{0}{1}", lang.ToString().Substring(0, 1).ToUpper(), lang.ToString().Substring(1).ToLower())) != null)
                {
                    m_name[(int)lang] = data.GetString(string.Format("name_{0}{1}", lang.ToString().Substring(0, 1).ToUpper(), lang.ToString().Substring(1).ToLower())).Replace(@"\n", "\n").Replace("[.]", ",");
                }
                else if (data.Get(string.Format("name_{0}", lang.ToString())) != null)
                {
                    m_name[(int)lang] = data.GetString(string.Format("name_{0}", lang.ToString())).Replace(@"\n", "\n").Replace("[.]", ",");
                }
                else
                {
                    m_name[(int)lang] = string.Empty;
                }
            }

            // Only the first row of a skill sets the cast object, effect and sound. Rows added
            // through Update keep them.
            if (mAttributes.Count < 1)
            {
                actionObject = data.GetString("actionObject");
                actionEffect = data.GetString("actionEffect");
                actionSound = data.GetString("actionSound");
            }

            // Every row, first or not, adds a new part, so calling Init twice with the same row
            // duplicates that part.
            mAttributes.Add(new Attribute(data));

            // IconFileName keeps its previous value when a row lacks the column.
            if (data.Get("IconFileName") != null)
            {
                IconFileName = data.GetString("IconFileName");
            }
            // Rewritten by each row, defaulting to 1 hit over 1.17 seconds and no camera shake, so
            // the last row of a skill decides them.
            hitCount = data.GetInt("hitCount", 1);
            hitTime = data.GetFloat("hitTime", 1.17f);
            shakeCamera = data.GetBoolean("shakeCamera", false);
        }
    }

    public override void Update(JSONObject data)
    {
        // Routes to Init, which appends rather than replaces. This is how EKSkillTable adds
        // further parts to a known key.
        Init(data);
    }
}
