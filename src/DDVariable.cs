/*
 * Holds combat, movement, fatigue, tower and gold dungeon tuning values as public static fields
 * that any code can read, starting from the defaults written here. loadDatas hands the "variable"
 * table name to the inherited LoadLocalFile. InsertData, the override that receives parsed rows,
 * copies keys from the first row over these fields. A key missing from that row leaves its field
 * at its current value, so defaults survive partial data and a later load only changes the keys it
 * carries. Tower and gold values go into CytaVan.CSecureVar wrappers through Set, while the rest
 * are plain floats and ints.
 */
using System.Collections.Generic;

public class DDVariable : Lorneren.DataTable
{
    /// <summary>
    /// Only loadDatas uses this name.
    /// </summary>
    private const string tableName = "variable";

    /// <summary>
    /// Each field keeps the value shown until InsertData finds a key spelled exactly like the field
    /// name, so a misspelled key in the table leaves the default in force.
    /// </summary>
    public static float DamageFixVal = 40.0F;           // 고정 대미지 상수 (데미지 비율에 따라, 대미지 요동에 사용) 
    public static float DamageEnemyReinfVal = 20.0F;    // 적의 방어력 상수 
    public static float DamageRandMin = 0.9F;           // 대미지 요동 치 Min 
    public static float DamageRandMax = 1.1F;           // 대미지 요동 치 Max 
    public static float CriticalRange = 1.0F;           // 크리티컬 배율 
    public static float ElementalAdvantage = 1.1F;      // 속성 유불리 배율 
    public static float SpeedFixVal = 1.0F;             // 대미지 비율에 따른 속도 조정 배율 
    public static float TiredTime = 20.0F;              // 피로 상태 시간
    /// <summary>
    /// SkillFatigue and AttackFatigue are the only plain ints in this group and are read with
    /// GetInt rather than GetFloat.
    /// </summary>
    public static int SkillFatigue = 20;                // 1초 당 감소되는 피로치
    public static int AttackFatigue = 10;               // 공격 당 감소되는 피로치
    public static float DefaultAttackSpeed = 3.0F;      // 평타 속도
    public static float HitDelayTime = 0.08F;           // 히트 후 딜레이 시간

    public static float DefaultSkillChance = 1.0F;      // 기본 스킬 발동 확률
    public static float AttackSpeedScale = 1.0F;        // 공격 속도 배율
    public static float AttackSpeedScale_PVP = 1.0F;    // PvP 공격 속도 배율
    public static float WalkSpeedScale = 1.0F;          // 이동 속도 배율
    public static float WalkSpeedScale_PVP = 1.0F;      // PvP 이동 속도 배율
    /// <summary>
    /// DefaultAttackTime and DefaultAttackSpeed are separate fields with separate keys, so loading
    /// one never changes the other.
    /// </summary>
    public static float DefaultAttackTime = 1.833F;     // 평타 속도
    public static float RecoveryHPForStageEnd = 20.0F;  // 스테이지 종료시 회복 HP
    public static float WalkTime = 1.5F;                // 걷는 시간
    public static float ComebackTime = 1.5F;            // 돌아오는 시간
    public static float DefaultAttackHitTime = 1.0F;    // 평타 공격시간
    public static float SkillWalkTime = 0.52F;          // 스킬 걷는 시간
    public static float SkillComebackTime = 0.52F;      // 스킬 돌아오는 시간
    public static float RecordReadTime = 0.1F;          // 녹화 시작후 딜레이
    /// <summary>
    /// InsertData has no key for DefaultWalkSpeed, so the table cannot change it; only code that
    /// assigns the field directly can.
    /// </summary>
    public static float DefaultWalkSpeed = 1.5F;        // 경로 이동 속도
    public static float AttackSpeedPanalty = 10.0F;     // 공진 상태 이상 공속 하락폭

    /// <summary>
    /// This is a getter-only property fixed at 3, so neither InsertData nor other code can tune it
    /// without editing this getter.
    /// </summary>
    public static float ActionWalkSpeed
    {
        get
        {
            return 3.0F;
        }
    }

    /// <summary>
    /// This is fixed at 4 for the same reason as ActionWalkSpeed.
    /// </summary>
    public static float ComeBackSpeed
    {
        get
        {
            return 4.0F;
        }
    }


    // 타워
    public static CytaVan.CSecureVar<int> towerMonsterHP = new CytaVan.CSecureVar<int>();
	public static CytaVan.CSecureVar<int> towerBossHP = new CytaVan.CSecureVar<int>();
    /// <summary>
    /// Tower growth comes as a _Min and _Max pair per stat. Each half is loaded on its own, and
    /// nothing here checks that Min is not above Max.
    /// </summary>
    public static CytaVan.CSecureVar<int> towerMonsterIncreaseHP_Min = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterIncreaseHP_Max = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossIncreaseHP_Min = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossIncreaseHP_Max = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterAtk = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossAtk = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterIncreaseAtk_Min = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterIncreaseAtk_Max = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossIncreaseAtk_Min = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossIncreaseAtk_Max = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterDef = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossDef = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterIncreaseDef_Min = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerMonsterIncreaseDef_Max = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossIncreaseDef_Min = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> towerBossIncreaseDef_Max = new CytaVan.CSecureVar<int>();

    // 골드 던전
    public static CytaVan.CSecureVar<int> goldMonsterHP = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldBossHP = new CytaVan.CSecureVar<int>();
    /// <summary>
    /// Gold dungeon growth uses a single value per stat instead of the tower's Min/Max pair. Until
    /// Set is called, these wrappers hold whatever a default-constructed CSecureVar holds.
    /// </summary>
    public static CytaVan.CSecureVar<int> goldMonsterIncreaseHP = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldBossIncreaseHP = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldMonsterAtk = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldBossAtk = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldMonsterIncreaseAtk = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldBossIncreaseAtk = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldMonsterDef = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldBossDef = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldMonsterIncreaseDef = new CytaVan.CSecureVar<int>();
    public static CytaVan.CSecureVar<int> goldBossIncreaseDef = new CytaVan.CSecureVar<int>();


    /// <summary>
    /// This is the load entry point; the second argument, true, is forwarded unchanged, and its
    /// meaning is defined by the base class.
    /// </summary>
    public void loadDatas()
    {
        this.LoadLocalFile(tableName, true);
    }

    /// <summary>
    /// Only datas[0] is read, and any further rows are ignored. Each assignment is guarded by a Get
    /// null check, so an absent key keeps the field's current value instead of overwriting it.
    /// </summary>
    public override void InsertData(List<JSONObject> datas)
    {
        // A null or empty list returns without touching any field, leaving defaults or previously
        // loaded values in place.
        if (datas != null && datas.Count > 0)
        {
            // For example, a row with DamageRandMin 0.8 but no DamageRandMax sets the minimum to
            // 0.8 and keeps the maximum at 1.1, so the two ends of the range can come from
            // different loads.
            if (datas[0].Get("DamageFixVal") != null) DDVariable.DamageFixVal = datas[0].GetFloat("DamageFixVal");
            if (datas[0].Get("DamageEnemyReinfVal") != null) DDVariable.DamageEnemyReinfVal = datas[0].GetFloat("DamageEnemyReinfVal");
            if (datas[0].Get("DamageRandMin") != null) DDVariable.DamageRandMin = datas[0].GetFloat("DamageRandMin");
            if (datas[0].Get("DamageRandMax") != null) DDVariable.DamageRandMax = datas[0].GetFloat("DamageRandMax");
            if (datas[0].Get("CriticalRange") != null) DDVariable.CriticalRange = datas[0].GetFloat("CriticalRange");
            if (datas[0].Get("ElementalAdvantage") != null) DDVariable.ElementalAdvantage = datas[0].GetFloat("ElementalAdvantage");
            if (datas[0].Get("SpeedFixVal") != null) DDVariable.SpeedFixVal = datas[0].GetFloat("SpeedFixVal");
            if (datas[0].Get("TiredTime") != null) DDVariable.TiredTime = datas[0].GetFloat("TiredTime");
            if (datas[0].Get("SkillFatigue") != null) DDVariable.SkillFatigue = datas[0].GetInt("SkillFatigue");
            if (datas[0].Get("AttackFatigue") != null) DDVariable.AttackFatigue = datas[0].GetInt("AttackFatigue");
            if (datas[0].Get("DefaultAttackSpeed") != null) DDVariable.DefaultAttackSpeed = datas[0].GetFloat("DefaultAttackSpeed");
            if (datas[0].Get("HitDelayTime") != null) DDVariable.HitDelayTime = datas[0].GetFloat("HitDelayTime");
            if (datas[0].Get("DefaultSkillChance") != null) DDVariable.DefaultSkillChance = datas[0].GetFloat("DefaultSkillChance");
            if (datas[0].Get("WalkTime") != null) DDVariable.WalkTime = datas[0].GetFloat("WalkTime");
            if (datas[0].Get("ComebackTime") != null) DDVariable.ComebackTime = datas[0].GetFloat("ComebackTime");
            if (datas[0].Get("DefaultAttackTime") != null) DDVariable.DefaultAttackTime = datas[0].GetFloat("DefaultAttackTime");
            if (datas[0].Get("DefaultAttackHitTime") != null) DDVariable.DefaultAttackHitTime = datas[0].GetFloat("DefaultAttackHitTime");
            if (datas[0].Get("SkillWalkTime") != null) DDVariable.SkillWalkTime = datas[0].GetFloat("SkillWalkTime");
            if (datas[0].Get("SkillComebackTime") != null) DDVariable.SkillComebackTime = datas[0].GetFloat("SkillComebackTime");
            if (datas[0].Get("RecordReadTime") != null) DDVariable.RecordReadTime = datas[0].GetFloat("RecordReadTime");
            // Each line is an independent assignment, so their order does not matter. A plain
            // value and its _PVP twin are loaded separately, and one may be present without the
            // other.
            if (datas[0].Get("WalkSpeedScale") != null) DDVariable.WalkSpeedScale = datas[0].GetFloat("WalkSpeedScale");
            if (datas[0].Get("WalkSpeedScale_PVP") != null) DDVariable.WalkSpeedScale_PVP = datas[0].GetFloat("WalkSpeedScale_PVP");
            if (datas[0].Get("AttackSpeedScale") != null) DDVariable.AttackSpeedScale = datas[0].GetFloat("AttackSpeedScale");
            if (datas[0].Get("AttackSpeedScale_PVP") != null) DDVariable.AttackSpeedScale_PVP = datas[0].GetFloat("AttackSpeedScale_PVP");
            if (datas[0].Get("RecoveryHPForStageEnd") != null) DDVariable.RecoveryHPForStageEnd = datas[0].GetFloat("RecoveryHPForStageEnd");
            if (datas[0].Get("AttackSpeedPanalty") != null) DDVariable.AttackSpeedPanalty = datas[0].GetFloat("AttackSpeedPanalty");

            // Secure values are written through Set rather than by reassigning the field, so each
            // static field keeps the same wrapper object and only its stored value changes.
            if (datas[0].Get("goldMonsterHP") != null) DDVariable.goldMonsterHP.Set(datas[0].GetInt("goldMonsterHP"));
            if (datas[0].Get("goldBossHP") != null) DDVariable.goldBossHP.Set(datas[0].GetInt("goldBossHP"));
            if (datas[0].Get("goldMonsterIncreaseHP") != null) DDVariable.goldMonsterIncreaseHP.Set(datas[0].GetInt("goldMonsterIncreaseHP"));
            if (datas[0].Get("goldBossIncreaseHP") != null) DDVariable.goldBossIncreaseHP.Set(datas[0].GetInt("goldBossIncreaseHP"));
            if (datas[0].Get("goldMonsterAtk") != null) DDVariable.goldMonsterAtk.Set(datas[0].GetInt("goldMonsterAtk"));
            if (datas[0].Get("goldBossAtk") != null) DDVariable.goldBossAtk.Set(datas[0].GetInt("goldBossAtk"));
            if (datas[0].Get("goldMonsterIncreaseAtk") != null) DDVariable.goldMonsterIncreaseAtk.Set(datas[0].GetInt("goldMonsterIncreaseAtk"));
            if (datas[0].Get("goldBossIncreaseAtk") != null) DDVariable.goldBossIncreaseAtk.Set(datas[0].GetInt("goldBossIncreaseAtk"));
            if (datas[0].Get("goldMonsterDef") != null) DDVariable.goldMonsterDef.Set(datas[0].GetInt("goldMonsterDef"));
            if (datas[0].Get("goldBossDef") != null) DDVariable.goldBossDef.Set(datas[0].GetInt("goldBossDef"));
            if (datas[0].Get("goldMonsterIncreaseDef") != null) DDVariable.goldMonsterIncreaseDef.Set(datas[0].GetInt("goldMonsterIncreaseDef"));
            if (datas[0].Get("goldBossIncreaseDef") != null) DDVariable.goldBossIncreaseDef.Set(datas[0].GetInt("goldBossIncreaseDef"));

            // 타워
            if (datas[0].Get("towerMonsterHP") != null) DDVariable.towerMonsterHP.Set(datas[0].GetInt("towerMonsterHP"));
            if (datas[0].Get("towerBossHP") != null) DDVariable.towerBossHP.Set(datas[0].GetInt("towerBossHP"));
            // For example, if towerMonsterIncreaseHP_Min is present and _Max is absent, only the
            // Min wrapper is updated and the Max wrapper keeps its earlier value.
            if (datas[0].Get("towerMonsterIncreaseHP_Min") != null) DDVariable.towerMonsterIncreaseHP_Min.Set(datas[0].GetInt("towerMonsterIncreaseHP_Min"));
            if (datas[0].Get("towerMonsterIncreaseHP_Max") != null) DDVariable.towerMonsterIncreaseHP_Max.Set(datas[0].GetInt("towerMonsterIncreaseHP_Max"));
            if (datas[0].Get("towerBossIncreaseHP_Min") != null) DDVariable.towerBossIncreaseHP_Min.Set(datas[0].GetInt("towerBossIncreaseHP_Min"));
            if (datas[0].Get("towerBossIncreaseHP_Max") != null) DDVariable.towerBossIncreaseHP_Max.Set(datas[0].GetInt("towerBossIncreaseHP_Max"));
            if (datas[0].Get("towerMonsterAtk") != null) DDVariable.towerMonsterAtk.Set(datas[0].GetInt("towerMonsterAtk"));
            if (datas[0].Get("towerBossAtk") != null) DDVariable.towerBossAtk.Set(datas[0].GetInt("towerBossAtk"));
            if (datas[0].Get("towerMonsterIncreaseAtk_Min") != null) DDVariable.towerMonsterIncreaseAtk_Min.Set(datas[0].GetInt("towerMonsterIncreaseAtk_Min"));
            if (datas[0].Get("towerMonsterIncreaseAtk_Max") != null) DDVariable.towerMonsterIncreaseAtk_Max.Set(datas[0].GetInt("towerMonsterIncreaseAtk_Max"));
            if (datas[0].Get("towerBossIncreaseAtk_Min") != null) DDVariable.towerBossIncreaseAtk_Min.Set(datas[0].GetInt("towerBossIncreaseAtk_Min"));
            if (datas[0].Get("towerBossIncreaseAtk_Max") != null) DDVariable.towerBossIncreaseAtk_Max.Set(datas[0].GetInt("towerBossIncreaseAtk_Max"));
            if (datas[0].Get("towerMonsterDef") != null) DDVariable.towerMonsterDef.Set(datas[0].GetInt("towerMonsterDef"));
            if (datas[0].Get("towerBossDef") != null) DDVariable.towerBossDef.Set(datas[0].GetInt("towerBossDef"));
            if (datas[0].Get("towerMonsterIncreaseDef_Min") != null) DDVariable.towerMonsterIncreaseDef_Min.Set(datas[0].GetInt("towerMonsterIncreaseDef_Min"));
            if (datas[0].Get("towerMonsterIncreaseDef_Max") != null) DDVariable.towerMonsterIncreaseDef_Max.Set(datas[0].GetInt("towerMonsterIncreaseDef_Max"));
            if (datas[0].Get("towerBossIncreaseDef_Min") != null) DDVariable.towerBossIncreaseDef_Min.Set(datas[0].GetInt("towerBossIncreaseDef_Min"));
            if (datas[0].Get("towerBossIncreaseDef_Max") != null) DDVariable.towerBossIncreaseDef_Max.Set(datas[0].GetInt("towerBossIncreaseDef_Max"));
        }
    }
}
