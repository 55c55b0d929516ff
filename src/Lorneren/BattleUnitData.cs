/*
 * Combines a wrapped unit's base stats with charm values, battle buffs and debuffs to produce the
 * effective stats a BattleUnit reads during battle. Enemy units on Gold and Infinity stages ignore
 * the wrapped unit and instead use HP, attack and defence that the constructor derives from the
 * wave number. On any stage type other than None, current HP is kept in a local CSecureVar;
 * otherwise it is read from and written to the wrapped unit. The action gauge is seeded from
 * delayTime, and an action becomes available once the gauge is zero or less.
 */
using UnityEngine;
using CytaVan;

namespace Lorneren
{
	public class BattleUnitData : TObjectData, IUnitStatus
	{
		/// <summary>
		/// May be null, in which case the unit-backed getters return 0, an empty string, None or
		/// null.
		/// </summary>
		Unit m_unit;
		/// <summary>
		/// Holds current HP whenever the stage type is not None.
		/// </summary>
		CSecureVar<float> se_pvpCurrentHP = new CSecureVar<float>();
		CSecureVar<float> se_actionGuage = new CSecureVar<float>(0f);
		CSecureVar<float> se_towerHP = new CSecureVar<float>(0);
		CSecureVar<float> se_towerAtk = new CSecureVar<float>(0);
		CSecureVar<float> se_towerDef = new CSecureVar<float>(0);

		public BattleUnitData(BattleUnit owner, Unit unit, StageType stageType)
		{
			Owner = owner;
			m_unit = unit;
			switch (stageType)
			{
				// Each Infinity stat makes one random draw per construction, for example base 1000
				// with an increase drawn between 50 and 100 on wave 3 gives 1000 + 2 × draw, while
				// wave 1 gives the base alone.
				case StageType.Infinity:
					if (owner.isBoss)
					{
						towerHP = DDVariable.towerBossHP.Get() + (BattleStage.Instance.wave-1) * Util.Rand(DDVariable.towerBossIncreaseHP_Min.Get(), DDVariable.towerBossIncreaseHP_Max.Get());
						towerAtk = DDVariable.towerBossAtk.Get() + (BattleStage.Instance.wave-1) * Util.Rand(DDVariable.towerBossIncreaseAtk_Min.Get(), DDVariable.towerBossIncreaseAtk_Max.Get());
						towerDef = DDVariable.towerBossDef.Get() + (BattleStage.Instance.wave-1) * Util.Rand(DDVariable.towerBossIncreaseDef_Min.Get(), DDVariable.towerBossIncreaseDef_Max.Get());
					}
					else
					{
						towerHP = DDVariable.towerMonsterHP.Get() + (BattleStage.Instance.wave-1) * Util.Rand(DDVariable.towerMonsterIncreaseHP_Min.Get(), DDVariable.towerMonsterIncreaseHP_Max.Get());
						towerAtk = DDVariable.towerMonsterAtk.Get() + (BattleStage.Instance.wave-1) * Util.Rand(DDVariable.towerMonsterIncreaseAtk_Min.Get(), DDVariable.towerMonsterIncreaseAtk_Max.Get());
						towerDef = DDVariable.towerMonsterDef.Get() + (BattleStage.Instance.wave-1) * Util.Rand(DDVariable.towerMonsterIncreaseDef_Min.Get(), DDVariable.towerMonsterIncreaseDef_Max.Get());
					}
					break;
				// Gold stats grow by a fixed step per wave, so base 500 with step 40 on wave 4
				// gives 500 + 3 × 40 = 620.
				case StageType.Gold:
					if (owner.isBoss)
					{
						towerHP = DDVariable.goldBossHP.Get() + (BattleStage.Instance.wave-1) * DDVariable.goldBossIncreaseHP.Get();
						towerAtk = DDVariable.goldBossAtk.Get() + (BattleStage.Instance.wave-1) * DDVariable.goldBossIncreaseAtk.Get();
						towerDef = DDVariable.goldBossDef.Get() + (BattleStage.Instance.wave-1) * DDVariable.goldBossIncreaseDef.Get();
					}
					else
					{
						towerHP = DDVariable.goldMonsterHP.Get() + (BattleStage.Instance.wave-1) * DDVariable.goldMonsterIncreaseHP.Get();
						towerAtk = DDVariable.goldMonsterAtk.Get() + (BattleStage.Instance.wave-1) * DDVariable.goldMonsterIncreaseAtk.Get();
						towerDef = DDVariable.goldMonsterDef.Get() + (BattleStage.Instance.wave-1) * DDVariable.goldMonsterIncreaseDef.Get();
					}
					break;
			}

			// Must follow the switch, because HP returns towerHP for enemies on Gold and Infinity
			// stages.
			tempCurrentHP = HP;
			// Must follow the HP seeding, because delayTime reads HPPercent through
			// AttackSpeedPanalty; a delayTime of 2.5 gives a draw between ceil(2.0) = 2 and
			// ceil(3.0) = 3.
			ActionGuage = Util.Rand(Mathf.CeilToInt(delayTime*0.8f), Mathf.CeilToInt(delayTime*1.2f));
		}

		public float GetCharmValue(EKUnitStatusType statusType)
		{
			// Charms come from the user-wide buff pool, not from the unit, and count as 0 when
			// absent.
			Buff buff = DDUser.Instance.BuffPool.GetBuff(BuffPool.ConvertCharmType(statusType));
			if (buff == null)
				return 0f;

			return buff.value;
		}

		public float GetBuffPower(EKUnitStatusType statusType)
		{
			EKUnitStatusType debuffType = EKUnitStatus.ConvertDebuffType(statusType);

			float buff = 0f;
			float debuff = 0f;
			if (Owner.EKStatusPool.ContainsKey(statusType))
			{ 
				buff = Owner.EKStatusPool[statusType].power;
			}
			if (Owner.EKStatusPool.ContainsKey(debuffType))
			{
				debuff = Owner.EKStatusPool[debuffType].power;
			}
			// Example: own buff 20, stage camp buff 10, team buff 5 and debuff 15 give 20.
			return (buff + BattleStage.Instance.GetBuffPower(Owner.currentCamp, statusType) + DDUser.Instance.BuffPool.GetTeamBuff(BuffPool.ConvertTeamBuffType(statusType)) - debuff);
		}

		#region Status

		float tempCurrentHP
		{
			get
			{
				return se_pvpCurrentHP.Get();
			}
			set
			{
				se_pvpCurrentHP.Set(value);
			}
		}

		public float CurrentHP
		{
			get
			{
				// Any stage type other than None uses the local value, so damage there never
				// reaches the wrapped unit's stored HP.
				if (BattleStage.Instance.stageData.stageType != StageType.None)
				{
					return tempCurrentHP;
				}
				else
				{
					if (m_unit == null)
						return 0;

					return m_unit.CurrentHP;
				}
			}
			set
			{
				if (BattleStage.Instance.stageData.stageType != StageType.None)
				{
					tempCurrentHP = value;
				}
				else
				{
					if (m_unit != null)
						m_unit.CurrentHP = value;
				}
			}
		}

		public float HP
		{
			get
			{
				if( Owner.currentCamp == TObject.CampType.Enemy )
				{
					switch ( BattleStage.Instance.stageData.stageType )
					{
						case StageType.Gold:
						case StageType.Infinity:
							return towerHP;
					}
				}

				if (m_unit == null)
					return 0;

				// Charm is added flat before the percentage buff, so base 1000, charm 100 and buff
				// 20 give 1100 × 1.2 = 1320.
				return (m_unit.HP + GetCharmValue(EKUnitStatusType.hp_up)) * (1 + GetBuffPower(EKUnitStatusType.hp_up) / 100);
			}
		}

		public float HPPercent
		{
			get
			{
				// As a float division, an HP of 0 yields infinity or NaN rather than throwing.
				return CurrentHP / HP;
			}
		}
		
		public float Attack
		{
			get
			{
				if (Owner.currentCamp == TObject.CampType.Enemy)
				{
					switch (BattleStage.Instance.stageData.stageType)
					{
						case StageType.Gold:
						case StageType.Infinity:
							return towerAtk;
					}
				}

				if (m_unit == null)
					return 0;

				return (m_unit.Attack + GetCharmValue(EKUnitStatusType.atk_up)) * (1 + GetBuffPower(EKUnitStatusType.atk_up) / 100);
			}
		}

		public float Defence
		{
			get
			{
				if (Owner.currentCamp == TObject.CampType.Enemy)
				{
					switch (BattleStage.Instance.stageData.stageType)
					{
						case StageType.Gold:
						case StageType.Infinity:
							return towerDef;
					}
				}

				if (m_unit == null)
					return 0;

				return (m_unit.Defence + GetCharmValue(EKUnitStatusType.def_up)) * (1 + GetBuffPower(EKUnitStatusType.def_up) / 100);
			}
		}

		public float Accuracy
		{
			get
			{
				if (m_unit == null)
					return 0;

				// Accuracy, evasion, skill chance and fixed damage add charm and buff as flat
				// points rather than percentages.
				return m_unit.Accuracy + (GetCharmValue(EKUnitStatusType.acc_up) + GetBuffPower(EKUnitStatusType.acc_up));
			}
		}

		public float Evasion
		{
			get
			{
				if (m_unit == null)
					return 0;

				return m_unit.Evasion + GetCharmValue(EKUnitStatusType.evasion_up) + GetBuffPower(EKUnitStatusType.evasion_up);
			}
		}

		public float Fly
		{
			get
			{
				if (m_unit == null)
					return 0;

				return m_unit.Fly;
			}
		}

		public float SkillActicationChance
		{
			get
			{
				if (m_unit == null)
					return 0;

				return m_unit.SkillActicationChance + GetCharmValue(EKUnitStatusType.skillactication_up) + GetBuffPower(EKUnitStatusType.skillactication_up);
			}
		}

		public float FixedDamage
		{
			get
			{
				if (m_unit == null)
					return 0;

				return m_unit.FixedDamage + GetCharmValue(EKUnitStatusType.fixeddamage_up) + GetBuffPower(EKUnitStatusType.fixeddamage_up);
			}
		}

		public float AttackSpeed
		{
			get
			{
				if (m_unit == null)
					return 0;

				// A higher unit AttackSpeed or SpeedVariation shortens the delay, so a default of
				// 2, unit value 10 and variation 5 give 2 × 85 / 100 = 1.7.
				return (DDVariable.DefaultAttackSpeed) * ((100 - (m_unit.AttackSpeed + SpeedVariation)) / 100);
			}
		}

		public float AttackSpeedPanalty
		{
			get
			{
				if (Owner.currentCamp != TObject.CampType.Player)
					return 0;

				if (BattleStage.Instance.isPVPStage)
					return 0;

				// The penalty is zero from about 91% HP upward because of the clamp, and at 50% HP
				// it is 0.45 × the configured penalty.
				return DDVariable.AttackSpeedPanalty * (1 - Mathf.Clamp(HPPercent * 1.1f, 0, 1));
			}
		}

		public float delayTime
		{
			get
			{
				// Serves as the time between actions and as the basis for the constructor's
				// initial gauge draw.
				return AttackSpeed + AttackSpeedPanalty;
			}
		}

		public Elemental Elemental
		{
			get
			{
				if (m_unit == null)
					return global::Elemental.None;

				return m_unit.Elemental;
			}
		}

		public string model
		{
			get
			{
				if (m_unit == null)
					return string.Empty;

				return m_unit.model;
			}
		}

		public string skin
		{
			get
			{
				if (m_unit == null)
					return string.Empty;

				return m_unit.skin;
			}
		}

		public float SpeedVariation
		{
			get
			{	
				// Buff power is a percentage here, as in the other multiplied stats.
				return GetCharmValue(EKUnitStatusType.speed_up) * (1 + GetBuffPower(EKUnitStatusType.speed_up) / 100);
			}
		}

		public float SpeedScale
		{
			get
			{
				// A variation of 20 gives a scale of 1.2, which moveSpeed then applies to the
				// default walk speed.
				return 1f + (SpeedVariation * 0.01f);
			}
		}
		
		public float moveSpeed
		{
			get
			{
				return DDVariable.DefaultWalkSpeed * SpeedScale;
			}
		}
		
		public EKSkillData skill
		{
			get
			{
				if (m_unit == null)
					return null;

				return m_unit.skill;
			}
		}

		public int Fatigue
		{
			get
            {
                if (m_unit == null)
                    return 0;

                return m_unit.Fatigue;
            }

            set
            {
				if (m_unit != null)
                    m_unit.Fatigue = value;
            }
		}

		public float ActionGuage
		{
			get
			{
				return se_actionGuage.Get();
			}
			set
			{
				se_actionGuage.Set(value);
			}
		}

		public bool AvailableAction
		{
			get
			{
				// Zero already counts as ready, so a gauge that is decremented exactly to 0 allows
				// an action.
				return ActionGuage <= 0;
			}
		}

		public Unit Unit
		{
			get
			{
				return m_unit;
			}
		}

		public float towerHP
		{
			get
			{
				return se_towerHP.Get();
			}
			set
			{
				se_towerHP.Set(value);
			}
		}

		public float towerAtk
		{
			get
			{
				return se_towerAtk.Get();
			}
			set
			{
				se_towerAtk.Set(value);
			}
		}

		public float towerDef
		{
			get
			{
				return se_towerDef.Get();
			}
			set
			{
				se_towerDef.Set(value);
			}
		}

		public UnitData UnitData
		{
			get
			{
				if (m_unit == null)
					return null;

				return m_unit.UnitData;
			}
		}

		#endregion
		
		/// <summary>
		/// Set once in the constructor; its status pool and camp drive the buff and tower branches.
		/// </summary>
		public BattleUnit Owner { get; private set; }

		public GameObject GetModelPrefab()
		{
			if (m_unit == null)
				return null;

			return m_unit.GetModelPrefab();
		}

		public void ResetData()
		{
			// Recomputes HP on every call, so current buffs, or tower HP for enemies on Gold and
			// Infinity stages, set the refill amount.
			tempCurrentHP = HP;
		}
	}
}
