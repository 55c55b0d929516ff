/*
 * Holds one friend record read from JSON and decides whether sending to that friend is allowed
 * again, based on the stored last-friendship time and the current Timef.time.
 */
using UnityEngine;
using System;

public class Friend : Nullable 
{
	public int id { get; protected set; }
	public int userId { get; protected set; }
	public string fullName { get; protected set; }
	public int level { get; protected set; }
    public DateTime lastLogin { get { return m_lastLogin; } }
    public DateTime lastFriendShip { get { return m_lastFriendShip; } }
	public int tier { get; protected set; }
	
	public Friend(JSONObject json)
	{
		Update(json);
	}
	
	/// <summary>
	/// Overwrites only the fields whose keys are present, so a partial JSON keeps earlier values,
	/// and dates that were never sent stay DateTime.MinValue.
	/// </summary>
	public void Update(JSONObject json)
	{
		if (json.Get("id") != null)
		{
			id = json.GetInt("id");
		}
		if (json.Get("userId") != null)
		{
			userId = json.GetInt("userId");
		}
		if (json.Get("fullName") != null)
		{
			fullName = json.GetString("fullName");
		}
		if (json.Get("level") != null)
		{
			level = json.GetInt("level");
		}
		if (json.Get("lastLogin") != null)
		{
		    m_lastLogin = DateTime.Parse(json.GetString("lastLogin"));
		}
		if (json.Get("lastFriendShip") != null)
		{
		    m_lastFriendShip = DateTime.Parse(json.GetString("lastFriendShip"));
		}
		if (json.Get("tier") != null)
		{
		    tier = json.GetInt("tier");
		}
	}

    DateTime m_lastLogin = DateTime.MinValue;
    DateTime m_lastFriendShip = DateTime.MinValue;

    /// <summary>
    /// True when no friendship time is stored, when more than a day has passed, or once 04:00 local
    /// on the next day has passed; e.g. last at 22:00 Monday allows again after 04:00 Tuesday, six
    /// hours later.
    /// </summary>
    public bool ValidSendPoint()
    {
        if (m_lastFriendShip == DateTime.MinValue) return true;

        DateTime lastFriendShip = m_lastFriendShip.ToLocalTime();
        TimeSpan span = Timef.time.ToLocalTime() - lastFriendShip;
        
        if (1.0 < span.TotalDays) return true;
        
        DateTime restPoint = new DateTime(lastFriendShip.Year, lastFriendShip.Month, lastFriendShip.Day, 4, 0, 0).AddDays(1.0);
        if (restPoint < Timef.time.ToLocalTime()) return true;
        return false;
    }

}
