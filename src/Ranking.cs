/*
 * Holds one player's ranking and PvP record parsed from JSON, such as rank, tier, points, win and
 * loss counts, win rate, battle ability, score and wave. Update copies only the keys present, so
 * the same object can be refreshed from a partial payload without losing other fields.
 */
using UnityEngine;
using System;

public class Ranking : Nullable
{
    public Ranking(JSONObject json)
    {
        Update(json);
    }
            
    /// <summary>
    /// Setters are protected, so outside a subclass these values change only through Update.
    /// </summary>
    public int userId
    { 
        get;
        protected set;
    }
    public int lastPvpLogId
    {
        get;
        protected set;
    }
    public int rank
    {
        get;
        protected set;
    }
    public int level
    {
        get;
        protected set;
    }
	/// <summary>
	/// Stays null until a payload with a fullName key arrives.
	/// </summary>
	public string fullName 
	{ 
        get;
        protected set;
    }
    public int pvpPoint
    {
        get;
        protected set;
    }
    public int winCount
    {
        get;
        protected set;
    }
    public int loseCount
    {
        get;
        protected set;
    }
    public float winningRate
    { 
        get;
        protected set;
    }
    /// <summary>
    /// Stays null until a payload with a pvpResult key arrives.
    /// </summary>
    public string pvpResult
    { 
        get;
        protected set;
    }
    public int tier
    { 
        get;
        protected set;
    }
    public float battleAbility
    { 
        get;
        protected set;
    }
    /// <summary>
    /// winningRate, battleAbility and score are read as floats; the other numeric fields are read
    /// as integers.
    /// </summary>
    public float score
    {
        get;
        protected set;
    }

    public int wave
    {
        get;
        protected set;
    }
       
    public void Update(JSONObject json)
    {
        if (null != json.Get("userId"))
        {
            this.userId = json.GetInt("userId");
        }

        // Both pvpLogId and lastPvpLogId fill lastPvpLogId; when both are present, lastPvpLogId is
        // read second and wins.
        if (null != json.Get("pvpLogId"))
        {
            this.lastPvpLogId = json.GetInt("pvpLogId");
        }
        if (null != json.Get("lastPvpLogId"))
        {
            this.lastPvpLogId = json.GetInt("lastPvpLogId");
        }
        if (null != json.Get("rank"))
        {
            this.rank = json.GetInt("rank");
        }
        if (null != json.Get("level"))
        {
            this.level = json.GetInt("level");
        }
        if (null != json.Get("fullName"))
        {
            this.fullName = json.GetString("fullName");
        }
        if (null != json.Get("pvpPoint"))
        {
            this.pvpPoint = json.GetInt("pvpPoint");
        }
        if (null != json.Get("winCount"))
        {
            this.winCount = json.GetInt("winCount");
        }
        if (null != json.Get("loseCount"))
        {
            this.loseCount = json.GetInt("loseCount");
        }
        // The rate is stored as sent rather than computed from winCount and loseCount.
        if (null != json.Get("winningRate"))
        {
            this.winningRate = json.GetFloat("winningRate");
        }
        if (null != json.Get("pvpResult"))
        {
            this.pvpResult = json.GetString("pvpResult");
        }
        if (null != json.Get("tier"))
        {
            this.tier = json.GetInt("tier");
        }
        if (null != json.Get("battleAbility"))
        {
            this.battleAbility = json.GetFloat("battleAbility");
        }
        if (null != json.Get("score"))
        {
            this.score = json.GetFloat("score");
        }
        if (null != json.Get("wave"))
        {
            this.wave = json.GetInt("wave");
        }
            
    }
}
