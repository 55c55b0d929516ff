/*
 * Lazily created singleton that caches three ranking lists (colosseum, power, infinity tower) and
 * the player's own row for each. The three public fetchers share getServerRanking, which posts to
 * a URL and, on success, refills the given list in place and passes back the parsed own row. Each
 * wrapper keeps the previous own row when the reply carries none. UpdateMyRankingPower posts on
 * its own and stamps the time of the last successful update. Init clears everything back to the
 * empty, never-updated state.
 */
using System;
using System.Collections.Generic;
using SA.Common.Pattern;

/// <summary>
/// Ranking lists per mode as the server last sent them, with the player's own row for each.
/// </summary>
public class RankingManager
{
    public const double UPDATE_INTERVAL_MIN = 10;

    private static RankingManager s_instance;

    /// <summary>
    /// The instance is created on first access and kept for the rest of the run.
    /// </summary>
    public static RankingManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new RankingManager();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// getServerRanking refills these same list objects rather than replacing them, so references
    /// held elsewhere see the new rows.
    /// </summary>
    public List<Ranking> RankingColosseums = new List<Ranking>();
    public List<Ranking> RankingPowers = new List<Ranking>();
    public List<Ranking> RankingInfinityTowers = new List<Ranking>();

    public Ranking MyRankingColosseum { get; private set; }
    public Ranking MyRankingPower { get; private set; }
    public Ranking MyRankingInfinityTower { get; private set; }

    /// <summary>
    /// MinValue marks power as never updated, so any elapsed-time check treats it as long past.
    /// </summary>
    public DateTime UpdateRankingPowerTime = DateTime.MinValue;

    public void Init()
    {
        RankingColosseums.Clear();
        RankingPowers.Clear();
        RankingInfinityTowers.Clear();
        MyRankingColosseum = null;
        MyRankingPower = null;
        MyRankingInfinityTower = null;
        UpdateRankingPowerTime = DateTime.MinValue;
    }

    /// <summary>
    /// Fills list from result.rankings and returns result.myRanking; the list stays as it was on failure.
    /// </summary>
    void getServerRanking(string url, List<Ranking> list, Action<bool, Ranking> callback)
    {
        Singleton<DDWWW>.Instance.Post(url, null, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
        {
            bool success = data.GetInt("success") == 1;
            Ranking my = null;
            // A failed reply leaves result null, so the list is not touched.
            JSONObject result = success ? data.GetJSONObject("result") : null;
            if (result != null)
            {
                // The list is cleared only once a result exists. A result without "rankings"
                // leaves the list empty.
                list.Clear();
                List<JSONObject> rows = result.GetJSONList("rankings");
                if (rows != null)
                {
                    for (int i = 0; i < rows.Count; ++i)
                    {
                        list.Add(new Ranking(rows[i]));
                    }
                }
                JSONObject myRow = result.GetJSONObject("myRanking");
                if (myRow != null)
                {
                    my = new Ranking(myRow);
                }
            }
            // The callback always runs, with my null when the request failed or the reply had no
            // "myRanking".
            callback(success, my);
        }, true);
    }

    public void GetServerRankingColosseum(Action<bool> callback)
    {
        getServerRanking(Config.URL_RANKING_COLOSSEUM, RankingColosseums, (success, my) =>
        {
            // A reply without an own row keeps the earlier MyRankingColosseum rather than clearing
            // it.
            if (my != null) MyRankingColosseum = my;
            if (callback != null) callback(success);
        });
    }

    public void GetServerRankingPower(Action callback)
    {
        getServerRanking(Config.URL_RANKING_POWER, RankingPowers, (success, my) =>
        {
            if (my != null) MyRankingPower = my;
            // The power callback takes no arguments, so callers cannot tell success from failure.
            if (callback != null) callback();
        });
    }

    public void GetServerRankingInfinityTower(Action<bool> callback)
    {
        getServerRanking(Config.URL_RANKING_INFINITY_TOWER, RankingInfinityTowers, (success, my) =>
        {
            if (my != null) MyRankingInfinityTower = my;
            if (callback != null) callback(success);
        });
    }

    /// <summary>
    /// Sends the player's current power; the refresh time starts the UPDATE_INTERVAL_MIN cool-down.
    /// </summary>
    public void UpdateMyRankingPower(Action<bool> callback)
    {
        Singleton<DDWWW>.Instance.Post(Config.URL_RANKING_POWER_UPDATE, null, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
        {
            bool success = data.GetInt("success") == 1;
            if (success)
            {
                // The time is stamped only on success, so a failed update does not start the
                // cool-down.
                UpdateRankingPowerTime = Timef.time;
                JSONObject result = data.GetJSONObject("result");
                if (result != null && result.GetJSONObject("myRanking") != null)
                {
                    MyRankingPower = new Ranking(result.GetJSONObject("myRanking"));
                }
            }
            if (callback != null) callback(success);
        }, true);
    }
}
