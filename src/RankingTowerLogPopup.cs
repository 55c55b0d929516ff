/*
 * Shows another player's infinity tower ranking record: reached wave and challenge count, name,
 * level, score, the quick-slot items used and the dragon lineup. The popup data wraps only the
 * record JSON. With no data or no JSON, every widget keeps its previous content and only base
 * setup runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Payload holding one tower ranking record as JSON.
/// </summary>
public class RankingTowerLogPopupData : PopupData
{
    public JSONObject json;

    public RankingTowerLogPopupData(JSONObject json)
    {
        this.json = json;
    }
}

public class RankingTowerLogPopup : PopupUI
{
    public UILabel m_nickNameLabel;
    public UILabel m_levelLabel;
    public UILabel m_currentSeasonLabel;
    public UILabel m_scoreLabel;

    [Header("Quick Slot")]
    public SimpleItemUI[] m_quickSlots;

    [Header("Disposition Dragon")]
    public DragonDispositionCell[] m_dragonDispositionCells;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        RankingTowerLogPopupData data = popupData as RankingTowerLogPopupData;
        if(data != null && data.json != null)
        {
            if(m_currentSeasonLabel)
            {
                // The description format receives the wave first and the challenge count second,
                // both as strings.
                m_currentSeasonLabel.text = string.Format(LangPack.Get("InfinityTowerRankingLogDesc"),
                                                          data.json.GetInt("wave").ToString(),
                                                          data.json.GetInt("challengeCount").ToString());                
            }

            if(m_nickNameLabel)
            {
                string fullName = data.json.GetString("fullName");
                // Names without Hangul switch to the ENG font; names with Hangul keep the current
                // font.
                if (!Util.isContainHangul(fullName))
                    m_nickNameLabel.trueTypeFont = LangPack.fonts["ENG"];
                m_nickNameLabel.text = fullName;
            }
            
            if(m_levelLabel)
                m_levelLabel.text = string.Format("[ffa82a]LV.[-]{0}", data.json.GetInt("level"));

            if(m_scoreLabel)
                m_scoreLabel.text = string.Format("{0}", data.json.GetInt("score"));

            if(data.json.Get("itemSlotHistory") != null)
            {
                if(m_quickSlots != null)
                {
                    JSONObject json = data.json.GetJSONObject("itemSlotHistory");
                    if(json != null)
                    {
                        // Keys slot1 to slot8 fill cells 0 to 7, so a present slotN key expects at
                        // least N cells. Missing keys or unknown item ids leave their cell as it
                        // was.
                        for(int i = 1; i < 9; i++)
                        {
                            string slotName = string.Format("slot{0}", i);
                            if(json.Get(slotName) != null)
                            {
                                ItemData itemData = ItemTable.GetData(json.GetInt(slotName));
                                if(itemData && m_quickSlots[i - 1])
                                    m_quickSlots[i - 1].Show(itemData);
                            }
                        }
                    }
                }
            }

            if(data.json.Get("dragonSlotHistory") != null)
            {
                if(m_dragonDispositionCells != null)
                {
                    // Dragons fill disposition cells in list order, one Unit per entry, so the
                    // list must not be longer than the cell array.
                    List<JSONObject> list = data.json.GetJSONList("dragonSlotHistory");
                    for(int i = 0; i < list.Count; i++)
                    {
                        Unit unit = new Unit(list[i]);
                        if(unit && m_dragonDispositionCells[i])
                            m_dragonDispositionCells[i].Show(unit, false);
                    }
                }
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
