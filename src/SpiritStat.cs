/// <summary>
/// Describes one spirit stat bonus: a DragonStatus, whether enchant level scales it, a Percent or
/// Fixed operation and a base value, built directly or from a colon-separated string.
/// </summary>
public class SpiritStat : Nullable
{
	public enum Operation
	{
		Percent,
		Fixed,
		None,
	}
	
	public DragonStatus status = DragonStatus.None;
	public Operation operation = Operation.None;
	static SpiritGrowthData m_growthData = null;
	
	public SpiritStat(
		DragonStatus status,
		bool validEnchant,
		Operation oper,
		float v)
	{
		this.status = status;
		this.validEnchant = validEnchant;
		this.operation = oper;
		this.value = v;
	}

	/// <summary>
	/// Expects "status:flag:op:value", e.g. "HP:1:f:120" gives HP, enchant-scaled, Fixed, 120; an
	/// op other than p or f leaves None, and an unparsable value gives 0.
	/// </summary>
	public SpiritStat(string s)
	{
		string[] splitArray = s.Split(':');
		status = Util.Parse<DragonStatus>(splitArray[0]);
		validEnchant = int.Parse(splitArray[1]) == 1;
		if (splitArray[2].Equals("p")){
			operation = Operation.Percent;
		}
		else if (splitArray[2].Equals("f")){
			operation = Operation.Fixed;
		}

		float f = 0;
		float.TryParse(splitArray[3], out f);
		value = f;
	}

	public bool validEnchant { get; protected set; }
	public float value { get; protected set; }
	
	/// <summary>
	/// Adds enchant times a per-level step from growth data, loaded once into the static field;
	/// e.g. base 120, enchant 3 and hpValue 10 give 150 for a Fixed HP stat, while other statuses
	/// keep the base.
	/// </summary>
	public float Value(int enchant)
	{
		float o = value;
		if (validEnchant)
		{
			if (!m_growthData) m_growthData = SpiritGrowthTable.GetEnchantData();
			
			if (operation == Operation.Percent)
			{
				o += enchant * m_growthData.percentValue;
			}
			else if (operation == Operation.Fixed)
			{
				switch (status)
				{
				case DragonStatus.HP:
					o += enchant * m_growthData.hpValue;
					break;
				case DragonStatus.Attack:
					o += enchant * m_growthData.attValue;
					break;
				case DragonStatus.Defence:
					o += enchant * m_growthData.defValue;
					break;
				}
			}
		}
		
		return o;
	}
}
