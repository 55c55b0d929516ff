/*
 * Holds one advertisement table row: cooldown, limit count, reward, ad unit IDs and the enum
 * choices for platform, content and form, all filled from a JSON object. Init and Update both run
 * the base handling first and then setDatas, so the same field mapping applies on first load and
 * on refresh.
 */
using UnityEngine;
using Lorneren;

public class AdvertisementData : RHEntity
{
	public enum Type
	{
		GoldEgg,
		Message,
		Enchant,
		Combine,
		Recruit,
        ChangeStage,
		None
	}

	public enum AdType
	{
		Admob,
		UnityAds,
		None
	}
	public enum AdForm
	{
		Reward,
		Interstitial
	}

	public AdvertisementData(JSONObject data = null)
		: base(null)
	{
		if (data != null)
			Init(data);
	}
	public int CoolTime { get; protected set; }
	public int limitCount { get; protected set; }
	public MessageTakeType RewardType { get; protected set; }
	public int[] RewardId { get; protected set; }
	public int RewardValue { get; protected set; }

	public string UnitID { get; protected set; }
	public string IosUnitID { get; protected set; }

	//노출시킬 광고 플랫폼 타입
	public AdType adType { get; protected set; }

	//광고 컨텐츠 종류
	public Type type { get; protected set; }

	//광고 형태
	public AdForm adForm { get;protected set; }
	
	public bool Enabled { get; protected set; }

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

	/// <summary>
	/// Numeric fields and UnitID are read on every call, while RewardId, IosUnitID, the three enums
	/// and Enabled are assigned only when their key exists. On Update, an absent key therefore
	/// keeps the earlier value.
	/// </summary>
	void setDatas(JSONObject data)
	{
		CoolTime = data.GetInt("CoolTime");
		limitCount = data.GetInt("limitCount");

		if (data.Get("RewardId") != null && 0 < data.GetString("RewardId").Length)
		{
			// RewardId is a slash-separated list, so "3/7/12" becomes {3, 7, 12}; int.Parse throws
			// on any non-numeric part.
			string[] strIds = data.GetString("RewardId").Split('/');

			if (0 < strIds.Length)
			{
				RewardId = new int[strIds.Length];
				for (int i = 0; i < strIds.Length; ++i)
				{
					RewardId[i] = int.Parse(strIds[i]);
				}
			}
		}

		RewardValue = data.GetInt("RewardValue");
		UnitID = data.GetString("UnitID");
		if (data.Get("IosUnitID") != null)
		{
			IosUnitID = data.GetString("IosUnitID");
		}

		if (data.Get("AdType") != null)
		{
			adType = Util.Parse<AdType>(data.GetString("AdType"));
		}
		if (data.Get("Type") != null)
		{
			type = Util.Parse<Type>(data.GetString("Type"));
		}
		if (data.Get("AdForm") != null)
		{
			adForm = Util.Parse<AdForm>(data.GetString("AdForm"));
		}
		
		if (data.Get("Enabled") != null)
		{
			Enabled = data.GetBoolean("Enabled");
		}
	}

	
}
