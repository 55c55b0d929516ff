/*
 * Holds the player's currencies and tickets in a singleton, with each value kept in a
 * CytaVan.CSecureVar and exposed through plain properties. Server JSON comes in through SetWealth,
 * which passes values to setters, and some of those setters raise change events. InterviewTicket
 * adds a locally computed regeneration count to the stored value, based on the time since
 * InterviewTicketLastTime. The two Post methods only report the server's success flag to their
 * callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Wealth : Nullable
{
    static Wealth _instance;

    /// <summary>
    /// Created on first access with default field values: zero for every amount and
    /// DateTime.MinValue for the last ticket time.
    /// </summary>
    public static Wealth Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Wealth();
            return _instance;
        }
    }

	#region GOLD

    protected CytaVan.CSecureVar<long> se_gold = new CytaVan.CSecureVar<long>(0);
    public long Gold 
	{ 
        get { return se_gold.Get(); } 
        set { se_gold.Set(value); }
    }
	/// <summary>
	/// Each event starts with an empty delegate, so invoking it without subscribers never hits
	/// null.
	/// </summary>
	public event Action ChangeGold
        = delegate { };
    /// <summary>
    /// Assigning Gold directly raises no event; only SetGold raises ChangeGold. The int argument is
    /// widened to long.
    /// </summary>
    public void SetGold(int v) { Gold = v; ChangeGold(); }
    #endregion GOLD
    #region CASH
    protected CytaVan.CSecureVar<long> se_cash = new CytaVan.CSecureVar<long>(0);
    public long Cash 
	{ 
        get { return se_cash.Get(); } 
        set { se_cash.Set(value); }
    }
	public event Action ChangeCash
        = delegate { };
    public void SetCash(int v) { Cash = v; ChangeCash(); }
    #endregion CASH

    #region REFERENCE TICKET

    public static int DEFAULT_TICKET = 3;
    public static int DEFAULT_CHARGE_TICKET_MINUTE = 120;
    protected CytaVan.CSecureVar<int> se_InterviewTicket = new CytaVan.CSecureVar<int>(0);
    protected DateTime m_interviewTicketLastTime = DateTime.MinValue;

    public int InterviewTicket
    {
        // Example: stored 1, last time 250 minutes ago, so regen is floor(250/120)=2, capped at
        // 3-1=2, giving 3.
        get { return se_InterviewTicket.Get() + LocalElapsedTimeTicket; }
        // Stores the raw count only, so reading right after setting can return more if
        // regeneration applies.
        set { se_InterviewTicket.Set(value); }
    }
    public bool isFullInterviewTicket
        { get { return DEFAULT_TICKET <= InterviewTicket; } }

    public int LocalElapsedTimeTicket
    {
        get
        {
            int t = 0;
            // Regeneration is counted only while the stored count is below DEFAULT_TICKET and a
            // last time has been set.
            if (DEFAULT_TICKET > se_InterviewTicket.Get() && InterviewTicketLastTime != DateTime.MinValue)
                t = Mathf.FloorToInt((float)(Timef.time - InterviewTicketLastTime).TotalMinutes / DEFAULT_CHARGE_TICKET_MINUTE);
            // Caps regeneration at the number of missing tickets; if the stored count is already
            // at or above the cap, this gives 0.
            return Mathf.Min(DEFAULT_TICKET - Mathf.Min(DEFAULT_TICKET, se_InterviewTicket.Get()), t);
        }
    }

    public event Action ChangeInterviewTicket = delegate { };
    public void SetInterviewTicket(int v) { InterviewTicket = v; ChangeInterviewTicket(); }

    public DateTime InterviewTicketLastTime
    {
        get { return m_interviewTicketLastTime; }
        protected set { m_interviewTicketLastTime = value; }
    }

    protected CytaVan.CSecureVar<int> se_goldDungeonTicket = new CytaVan.CSecureVar<int>(0);
    public int GoldDungeonTicket
    {
        get { return se_goldDungeonTicket.Get(); }
        // Unlike Gold and Cash, this setter raises its change event itself, as the infinite tower
        // ticket setter does.
        set { se_goldDungeonTicket.Set(value); ChangeGoldDungeonTicket(); }
    }
    public event Action ChangeGoldDungeonTicket = delegate { };

    protected CytaVan.CSecureVar<int> se_goldStageRefreshCost = new CytaVan.CSecureVar<int>(0);
    public int goldStageRefreshCost
    {
        get { return se_goldStageRefreshCost.Get(); }
        set { se_goldStageRefreshCost.Set(value); }
    }

    protected CytaVan.CSecureVar<int> se_infiniteTowerTicket = new CytaVan.CSecureVar<int>(0);
    public int InfiniteTowerTicket
    {
        get { return se_infiniteTowerTicket.Get(); }
        set { se_infiniteTowerTicket.Set(value); ChangeInfiniteTowerTicket(); }
    }
    public event System.Action ChangeInfiniteTowerTicket = delegate {};

    protected CytaVan.CSecureVar<int> se_infiniteTowerRefreshCost = new CytaVan.CSecureVar<int>(0);
    public int infiniteTowerRefreshCost
    {
        get { return se_infiniteTowerRefreshCost.Get(); }
        set { se_infiniteTowerRefreshCost.Set(value); }
    }


    /// <summary>
    /// The callback runs only on an Ok HTTP status and receives whether "success" equals 1. Other
    /// statuses never call it.
    /// </summary>
    public void RefreshDungeonTicket(Action<bool> finishedCallback, int type)
    {
        Dictionary<string, object> sData = new Dictionary<string, object>();
        sData.Add("type", type);

        SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_REFRESH_DUNGEON_TICKET, sData, (httpStatus, data) =>
        {
            if (httpStatus == DDWWW.HttpStatus.Ok)
            {
                bool success = data.GetInt("success") == 1;
                if (finishedCallback != null)
                {
                    finishedCallback(success);
                }
            }
        }
        , true);
    }

    #endregion REFERENCE TICKET

    public int enchantRateUpTicket { get; protected set; }

	/// <summary>
	/// Only gold and diamond are mapped; any other PriceType yields 0.
	/// </summary>
	public int GetWealth(PriceType type)
	{
		switch(type){
		case PriceType.gold:
			return (int)this.Gold;
		case PriceType.diamond:
			return (int)this.Cash;
		}
		return 0;
	}

    public void UpdateServerWealth( Action<bool> finishedCallback ) 
	{
        // Sends no body; the response data is not applied here, so callers must refresh values
        // another way.
        SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_WEALTH, null, (httpStatus, data) =>
        {
            if (httpStatus == DDWWW.HttpStatus.Ok)
            {
                bool success = data.GetInt("success") == 1;
                if (success)
                {
                    if (finishedCallback != null)
                    {
                        finishedCallback(success);
                    }
                }
                else
                {
                    // When success is not 1, the callback is told false. A non-Ok status returns
                    // without calling back.
                    if (finishedCallback != null)
                    {
                        finishedCallback(success);
                    }
                }
            }
        }
        , true);
    }

    /// <summary>
    /// Gold and diamond are always set when json is non-null, and each other key is set only if
    /// present.
    /// </summary>
    public void SetWealth(JSONObject json)
    {
        if (json != null)
    	{
			SetGold(json.GetInt("gold"));
			SetCash(json.GetInt("diamond"));
			if (json.Get("interviewTicket") != null) SetInterviewTicket(json.GetInt("interviewTicket"));
			// DateTime.Parse throws if the string is not a recognizable date.
			if (json.Get("lastGetTicketTime") != null) InterviewTicketLastTime = DateTime.Parse(json.GetString("lastGetTicketTime"));
			if (json.Get("goldStageTicket") != null) GoldDungeonTicket = json.GetInt("goldStageTicket");
			if (json.Get("goldStageRefreshCost") != null) goldStageRefreshCost = json.GetInt("goldStageRefreshCost");
            if (json.Get("infiniteTowerTicket") != null) InfiniteTowerTicket = json.GetInt("infiniteTowerTicket");
            if (json.Get("infiniteTowerRefreshCost") != null) infiniteTowerRefreshCost = json.GetInt("infiniteTowerRefreshCost");
            
			if ( json.Get( "enchantRateUpTicket" ) != null ) enchantRateUpTicket = json.GetInt( "enchantRateUpTicket" );
			// Runs after all ticket fields are set, because isFullInterviewTicket reads the
			// updated count and last time.
			if (UI_Singleton<GameLayer>.Instance)
				UI_Singleton<GameLayer>.Instance.SetHireBadge(isFullInterviewTicket);
		}
    }
}
