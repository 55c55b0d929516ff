/*
 * Shows another player's PvP log entry: season stats, power, name, level, tier icon, fight result,
 * the quick-slot items they used and their dragon lineup. RankingLogPopupData carries the JSON
 * record plus a result string, and the JSON's own pvpResult field overrides that string when
 * present. Every widget is optional and is filled only if assigned. Base setup runs after all of
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Payload for RankingLogPopup: the player's log JSON and a fallback result code used when the JSON
/// has no pvpResult key.
/// </summary>
public class RankingLogPopupData : PopupData
{
    public JSONObject json;
    public string pvpResult = string.Empty;

    public RankingLogPopupData(JSONObject json, string pvpResult)
    {
        this.json = json;
        this.pvpResult = pvpResult;
    }
}

public class RankingLogPopup : PopupUI
{
    public UILabel m_nickNameLabel;
    public UILabel m_levelLabel;
    public UILabel m_currentSeasonLabel;
    public UILabel m_myResultLabel;
    public UILabel m_powerValueLabel;
    public GameObject m_myResultObject;
    public UISprite m_tierIconSprite;

    [Header("Quick Slot")]
    public SimpleItemUI[] m_quickSlots;

    [Header("Disposition Dragon")]
    public DragonDispositionCell[] m_dragonDispositionCells;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        if(popupData as RankingLogPopupData != null)
        {
            RankingLogPopupData data = popupData as RankingLogPopupData;

            if(data.json != null)
            {
                int pvpPoint = data.json.GetInt("pvpPoint");
                int winCount = data.json.GetInt("winCount");
                int loseCount = data.json.GetInt("loseCount");
                float winningRate = data.json.GetFloat("winningRate");
                int rank = data.json.GetInt("rank");
                int tierId = data.json.GetInt("tier");


                if (m_powerValueLabel)
                    m_powerValueLabel.text = string.Format("{0}", data.json.GetInt("battleAbility"));

                if(m_currentSeasonLabel)
                {
                    // Play count is computed as wins plus losses instead of being read from JSON,
                    // e.g. 7 wins and 3 losses give 10. A rank of -1 prints as a dash.
                    m_currentSeasonLabel.text = string.Format(LangPack.Get("CurrentSeasonDesc"),
                                                             winCount + loseCount,
                                                             data.json.GetInt("winCount").ToString(),
                                                             data.json.GetInt("loseCount").ToString(),
                                                             data.json.GetFloat("winningRate").ToString(),
                                                             (data.json.GetInt("rank") == -1 ? "-" : data.json.GetInt("rank").ToString()),
                                                             data.json.GetInt("pvpPoint").ToString());
                }

                if(m_nickNameLabel)
                {
                    string fullName = data.json.GetString("fullName");
                    // Names without Hangul switch to the ENG font, as in the other ranking popups.
                    if (!Util.isContainHangul(fullName))
                        m_nickNameLabel.trueTypeFont = LangPack.fonts["ENG"];
                    m_nickNameLabel.text = fullName;
                }

                if(m_levelLabel)
                    m_levelLabel.text = string.Format("[ffa82a]LV.[-]{0}", data.json.GetInt("level"));

                if (m_tierIconSprite)
                {
                    // The icon is hidden when the tier id has no table entry; otherwise it takes
                    // the atlas sprite's native width and height.
                    TierData td = TierTable.GetData(tierId);
                    m_tierIconSprite.cachedGameObject.SetActive(td);
                    if(td)
                    {
                        m_tierIconSprite.spriteName = td.IconFileName;
                        m_tierIconSprite.width = m_tierIconSprite.GetAtlasSprite().width;
                        m_tierIconSprite.height = m_tierIconSprite.GetAtlasSprite().height;
                        if(m_nickNameLabel)
                        {
                            Vector3 localPosition = m_tierIconSprite.cachedTransform.localPosition;
                            // Places the icon left of the centered name at minus half the label
                            // width, minus 35.6. For example, a name 200 wide puts the icon at x =
                            // -135.6. Only x changes.
                            localPosition.x = ((float)m_nickNameLabel.width / 2f) * -1f - 35.6f;
                            m_tierIconSprite.cachedTransform.localPosition = localPosition;
                        }
                    }
                }

                string pvpResult = data.pvpResult;
                // A pvpResult key in the JSON wins over the value passed in through the popup
                // data.
                if (data.json.Get("pvpResult") != null)
                    pvpResult = data.json.GetString("pvpResult");

                // Only a result string longer than one character counts. It is appended to
                // RankingMyResult to form the language key, and the result object is shown or
                // hidden by the same test.
                if (m_myResultLabel && pvpResult != null && 1 < pvpResult.Length)
                    m_myResultLabel.text = LangPack.Get(string.Format("RankingMyResult{0}", pvpResult));

                if (m_myResultObject)
                    m_myResultObject.SetActive(pvpResult != null && 1 < pvpResult.Length);

                if(data.json.Get("pvpItemSlotHistory") != null)
                {
                    if(m_quickSlots != null)
                    {
                        JSONObject json = data.json.GetJSONObject("pvpItemSlotHistory");
                        if(json != null)
                        {
                            // Reads keys slot1 through slot8 into quick-slot cells 0 through 7, so
                            // a present slotN key expects at least N cells. A missing key or an
                            // unknown item id leaves its cell untouched.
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

                if(data.json.Get("pvpDragonSlotHistory") != null)
                {
                    if(m_dragonDispositionCells != null)
                    {
                        // Dragon entries map in order onto the disposition cells, with one Unit
                        // built per JSON entry. The list length must not exceed the number of
                        // cells.
                        List<JSONObject> list = data.json.GetJSONList("pvpDragonSlotHistory");
                        for(int i = 0; i < list.Count; i++)
                        {
                            Unit unit = new Unit(list[i]);
                            if(unit && m_dragonDispositionCells[i])
                                m_dragonDispositionCells[i].Show(unit, false);
                        }
                    }
                }
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
