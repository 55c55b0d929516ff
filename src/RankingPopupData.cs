/*
 * Bundles a list of JSON ranking entries and one separate Ranking as data for a popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingPopupData : PopupData
{
    public List<JSONObject> data;
    public Ranking myRanking;

    public RankingPopupData(List<JSONObject> list, Ranking myRanking)
    {
        // Keeps the caller's list reference rather than a copy, so later changes to that list show
        // through.
        this.data = list;
        this.myRanking = myRanking;
    }
}
