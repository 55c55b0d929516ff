/*
 * Maps one attendance reward row from JSON: the "RewardType" string parsed into MessageTakeType,
 * plus reward id, amount, reinforcement and grade. Init and Update share setDatas, so every field
 * is overwritten on each call.
 */
using UnityEngine;
using Lorneren;

public class AttendanceData : InventoryEntity
{
	public AttendanceData(JSONObject data = null)
		: base(null)
	{
		if (data != null)
			Init(data);
	}

	public MessageTakeType TakeType { get; protected set; }
	public int RewardId { get; protected set; }
	public int RewardValue { get; protected set; }
	public int Reinforcement { get; protected set; }
	public int grade { get; protected set; }
	public override void Init(JSONObject data)
	{
		base.Init(data);
		setDatas(data);
	}

	public override void Update(JSONObject data)
	{
		base.Update(data);
		setDatas(data);
	}

	void setDatas(JSONObject data)
	{
		TakeType = Util.Parse<MessageTakeType>(data.GetString("RewardType"));
		RewardId = data.GetInt("RewardId");
		RewardValue = data.GetInt("RewardValue");
		Reinforcement = data.GetInt("Reinforcement");
		grade = data.GetInt("grade");
	}
}
