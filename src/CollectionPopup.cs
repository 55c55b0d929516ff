/*
 * Shows the dragon collection as a list of rows, filtered by element, with a detail panel and
 * enchant-4 and enchant-10 reward buttons for the selected dragon. SetPopupInfo puts each
 * collectible DragonTable entry into the Elemental.None bucket and into its own element's bucket,
 * sorts every bucket, writes the completeness label and hands OnGetItemCount and OnUpdateItem to
 * the list view. The first row drawn after setup or a tab change auto-selects its first cell.
 * Select then fills the info UI, the awaken button, the team bonus thumbnails and the reward
 * buttons. Reward clicks either post a claim and refresh, or toggle a description.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectionPopup : PopupUI
{
	public dhToggleButtonsB m_menuButtons;
	public ScrollContentsFitTopSort m_fit;
	public DragonInfoUI m_dragonInfoUI;
	public UIPanel m_frontPanel;

	[Header("Awaken")]
	public GameObject m_awakenObject;

	[Header("Completeness")]
	public UILabel m_completenessDescLabel;

	[Header("Team Bonus")]
	public TeamBonusThumbnailUI[] m_teamBonusThumbnailUIs;

	[Header("Reward")]
	public CollectionRewardUI m_rewardEnchant4UI;
	public CollectionRewardUI m_rewardEnchant10UI;
	public GameObject m_rewardDescObject;
	public UILabel m_rewardDescLabel;

	/// <summary>
	/// Dragons per list row, used both to slice a bucket into rows and to count rows.
	/// </summary>
	public static int DEFAULT_COL = 5;

	public CUIListView m_ListView;

    /// <summary>
    /// Buckets of collectible dragons keyed by element; the Elemental.None bucket receives every
    /// collectible dragon, so it also gives the completeness total.
    /// </summary>
    private Dictionary<Elemental, List<DragonData>> m_datas = new Dictionary<Elemental, List<DragonData>>();
    private Elemental m_elemental = Elemental.None;
	private CollectionCell m_preSelectCell;
    /// <summary>
    /// Starts true and is set true again on every tab change; the next OnUpdateItem consumes it, so
    /// only one row triggers the auto selection.
    /// </summary>
    private bool isFirstCell = true;

	/// <summary>
	/// Collected entries keyed by dragon id, taken from CollectionPopupData; a key being present
	/// means the dragon is collected, and its Enchant drives the rewards, the awaken state and the
	/// greyed display.
	/// </summary>
	private Dictionary<int, DragonCollect> DataDict = new Dictionary<int, DragonCollect>();

    /// <summary>
    /// Row index maps to a slice of the current bucket, e.g. row 2 with 5 columns takes items 10 to
    /// 14, stopping at the bucket count so the last row may be short. It reads m_datas[m_elemental]
    /// directly, so it depends on OnGetItemCount having reported rows, which needs that key.
    /// </summary>
    public void OnUpdateItem(int index, GameObject go)
	{
        var datas = new List<DragonData>();
		for (int i = index * DEFAULT_COL; i < (index * DEFAULT_COL) + DEFAULT_COL; i++)
		{
			if (i < m_datas[m_elemental].Count)
            {
                datas.Add(m_datas[m_elemental][i]);
            }
        }

		var rowItem = go.GetComponent<CollectionRowCell>();
		if (rowItem)
		{
            rowItem.Show(datas, this);
            // Selecting cell 0 of the first row drawn means a dragon is shown in the detail panel
            // as soon as the list appears.
            if(isFirstCell)
            {
                isFirstCell = false;
                Select(rowItem.m_cells[0]);
            }
		}
	}

	public int OnGetItemCount()
	{
		if(false == m_datas.ContainsKey(m_elemental))
		{
			return 0;
		}

		// Rows are the bucket count divided by the column count, rounded up, e.g. 12 dragons give
		// 3 rows; an element with no bucket gives 0 rows.
		return Mathf.CeilToInt((float)m_datas[m_elemental].Count/ (float)DEFAULT_COL);
	}

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		CollectionPopupData data = popupData as CollectionPopupData;
		if (data)
		{
			DataDict = data.Data;
            isTeamBonus = data.isTeamBonus;
		}

		for (int i = 0; i < DragonTable.Datas.Count; i++)
		{
			if(DragonTable.Datas[i].Collection)
			{
                add(Elemental.None, DragonTable.Datas[i]);
                add(DragonTable.Datas[i].Elemental, DragonTable.Datas[i]);
            }
		}

		foreach(var key in m_datas.Keys)
		{
			// Order is dragons whose element is None first, then higher grade first, then lower id
			// first, e.g. grade 5 id 30 comes before grade 4 id 10.
			m_datas[key].Sort((xx, yy)=> 
			{
				if(Elemental.None != xx.Elemental && Elemental.None == yy.Elemental)
                {
                    return 1;
                }
                if (Elemental.None == xx.Elemental && Elemental.None != yy.Elemental)
                {
                    return -1;
                }
                if (xx.grade > yy.grade)
                {
                    return -1;
                }
                if (xx.grade < yy.grade)
                {
                    return 1;
                }
                
				if(xx.id > yy.id)
				{
                    return 1;
                }
				if(xx.id < yy.id)
				{
					return -1;
				}
				return 0;
			});
		}

		if(m_completenessDescLabel)
		{
			// Each collected dragon earns one point and earns a second at enchant 10 or above, out
			// of two points per collectible dragon, e.g. 40 collectible and 20 collected with 5 at
			// 10 gives 25 of 80, floored to 31 percent.
			int count = DataDict.Count;
			int all = m_datas[Elemental.None].Count;

			foreach(var item in DataDict)
			{
                if (10 <= item.Value.Enchant)
                {
                    count++;
                }
            }
                

			m_completenessDescLabel.text = string.Format(LangPack.Get("CollectCompletenessDesc"), Mathf.FloorToInt((float)(count) / (all * 2) * 100), count, all * 2);
		}
		
		if(m_menuButtons)
		{
			m_menuButtons.SetSelectIndex(0);

			m_menuButtons.OnChange = (int index)=>
			{
                isFirstCell = true;
                // Tab 0 is cast from the value 7 and other tabs from their own index; the list is
                // rebuilt and the scroll panel springs back to the origin.
                m_elemental = (Elemental)((0 == index) ? 7 : index);
				m_ListView.Reset();
                if (m_fit)
                {
                    SpringPanel.Begin(m_fit.gameObject, new Vector3(0,0,0), 8);
                }
			};
		}
		
		if (m_ListView != null)
		{
			// These two callbacks are the list view's only data source, so rows always reflect
			// m_datas and m_elemental at the time they are drawn.
			m_ListView.OnUpdateItem = OnUpdateItem;
			m_ListView.OnGetItemCount = OnGetItemCount;
			m_ListView.Init();
		}

		if(m_rewardEnchant4UI)
		{
			// Layering: the info UI sits at LowDepth + 1, the reward UIs at + 3 and the front
			// panel at + 4 above them.
			m_rewardEnchant4UI.SetDepth(LowDepth + 3);
		}

		if(m_rewardEnchant10UI)
		{
            m_rewardEnchant10UI.SetDepth(LowDepth + 3);
        }

		if(m_frontPanel)
		{
			m_frontPanel.sortingOrder = LowDepth + 4;
            m_frontPanel.depth = LowDepth + 4;
		}

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

    /// <summary>
    /// Redraws the rows and the reward buttons; the reward-claim effect calls this when it
    /// finishes.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        if (null != m_ListView)
        {
            m_ListView.Refresh();
        }

        updateRewardButton();
    }

    void add(Elemental ele, DragonData data)
    {
        if(m_datas.ContainsKey(ele))
        {
            m_datas[ele].Add(data);
        }
        else
        {
            var t = new List<DragonData>();
            t.Add(data);
            m_datas.Add(ele, t);
        }
    }

	public bool isDragonCollect(int dragonID)
	{
		return DataDict.ContainsKey(dragonID);
	}

	public int GetDragonCollectEnchant(int dragonID)
	{
		if(DataDict.ContainsKey(dragonID))
		{
			return DataDict[dragonID].Enchant;
		}

		return -1;
	}

	private int m_selectDragonID = -1;
	public int SelectDragonID
	{
		get { return m_selectDragonID; }
		protected set { m_selectDragonID = value;}
	}

	/// <summary>
	/// The local named sameCell is true when the cell holds a different dragon from the current
	/// selection. Only then is the awaken view reset and the detail panel rebuilt, so picking the
	/// same dragon again just re-highlights it. A null cell clears the highlight but keeps
	/// SelectDragonID.
	/// </summary>
	public void Select(CollectionCell cell)
	{
		bool sameCell = false;

		if(cell && SelectDragonID != cell.Data.id)
		{
			sameCell = true;
			isViewAwaken = false;
		}

		if(m_preSelectCell)
		{
			m_preSelectCell.Unselect();
		}

		m_preSelectCell = cell;
		if(cell)
		{
			cell.Select();
			SelectDragonID = cell.Data.id;

			if(sameCell)
			{
				hideRewardDesc();
				updateRewardButton();
				
				// Uses the collected enchant, or 4 for a dragon not yet collected; uncollected
				// dragons are drawn with a grey tint.
				Unit data = new Unit(cell.Data, -1, (isDragonCollect(SelectDragonID) ? GetDragonCollectEnchant(SelectDragonID) : 4));

				if(m_dragonInfoUI)
				{
					m_dragonInfoUI.Show(data, LowDepth + 1);
					m_dragonInfoUI.SetSpineColor(isDragonCollect(SelectDragonID) ? Color.white : new Color(0.33f, 0.33f, 0.33f));
				}

				if(m_awakenObject)
				{
					// The awaken button shows below enchant 10, including for uncollected dragons
					// at the default of 4.
					m_awakenObject.SetActive(10 > data.enchant);
				}

				for(int i = 0; i < m_teamBonusThumbnailUIs.Length; i++)
				{
					// Slot i shows only in team bonus mode and when the dragon has a positive buff
					// id at index i; every other slot is hidden.
					if(data.UnitData.Buff_ID != null && isTeamBonus && i < data.UnitData.Buff_ID.Length && 0 < data.UnitData.Buff_ID[i])
					{
						m_teamBonusThumbnailUIs[i].Show(data.UnitData.Buff_ID[i]);
					}
					else
					{
						m_teamBonusThumbnailUIs[i].Hide();
					}
				}
			}
		}
	}

	int rewardDescEnchant = -1;
	/// <summary>
	/// Works as a toggle: clicking the enchant whose text is already visible hides it, otherwise
	/// shows the localized text for that enchant, e.g. key CollectionRewardEnchant_4.
	/// </summary>
	void showRewardDesc(int enchant)
	{
		if(m_rewardDescObject)
		{
			if(rewardDescEnchant == enchant && m_rewardDescObject.activeSelf)
			{
                hideRewardDesc();
			}
			else
			{
				rewardDescEnchant = enchant;
                m_rewardDescObject.SetActive(true);
				if(m_rewardDescLabel)
				{
                    m_rewardDescLabel.text = (LangPack.Get(string.Format("CollectionRewardEnchant_{0}", enchant)));
                }
            }
		}
	}

	void hideRewardDesc()
	{
        if (m_rewardDescObject)
        {
            m_rewardDescObject.SetActive(false);
        }
    }

	/// <summary>
	/// With no selection, or a dragon missing from DataDict, both reward UIs receive null info.
	/// </summary>
	void updateRewardButton()
	{
		int enchant = 0;
		DragonCollect info = null;

        if (-1 != SelectDragonID)
        {
            enchant = GetDragonCollectEnchant(SelectDragonID);

			if(DataDict.ContainsKey(SelectDragonID))
			{
				info = DataDict[SelectDragonID];
			}
        }

		if(m_rewardEnchant4UI)
		{
			m_rewardEnchant4UI.Show(info);
		}

		if(m_rewardEnchant10UI)
		{
            m_rewardEnchant10UI.Show(info);
        }
	}

	// HTTP ---------------------------------
	void getReward(int enchant, System.Action<bool> finishedCallback)
	{
		if(-1 != SelectDragonID && DataDict.ContainsKey(SelectDragonID))
		{
			DragonCollect info = DataDict[SelectDragonID];

			if(info && Config.isServer)
			{
                var req = new Dictionary<string, object>();
				req.Add("dragonCollectId", info.id);
                req.Add("rewardNumber", enchant);

                DDWWW.Instance.Post(Config.URL_COLLECT_REWARD, req, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
    			{
					if(null != finishedCallback)
                    {
                        finishedCallback(1 == data.GetInt("success"));
                    }
				}, true);
			}
		}
	}

	public void onClickAwaken()
	{
		// Acts once per selection, because Select clears isViewAwaken only when a different dragon
		// is picked; the spine is drawn in full colour only for a collected dragon at enchant 10
		// or above.
		if(false == isViewAwaken)
		{
			isViewAwaken = true;

			if(m_dragonInfoUI)
			{
				m_dragonInfoUI.ThumbnailAwaken();
				m_dragonInfoUI.SetSpineColor(isDragonCollect(SelectDragonID) && 10 <= GetDragonCollectEnchant(SelectDragonID) ? Color.white : new Color(0.33f, 0.33f, 0.33f));
			}
		}
	}

	public void onClickReward4()
	{
		Debug.Log("onClickReward4");

		if(m_rewardEnchant4UI)
		{
			// The on state claims the reward, plays the effect and then refreshes; the off state
			// plays a sound and toggles the description.
			if(CollectionRewardUI.Animation.on == m_rewardEnchant4UI.animation)
			{
				getReward(4, (bool success) =>
				{
					m_rewardEnchant4UI.ShowEffect(()=>
					{
						Refresh();
					});
				});
			}
			else if(CollectionRewardUI.Animation.off == m_rewardEnchant4UI.animation)
			{
				SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "equip");
				showRewardDesc(4);
			}
		}
	}

	public void onClickReward10()
	{
		Debug.Log("onClickReward10");

		if(m_rewardEnchant10UI)
		{
			if(CollectionRewardUI.Animation.on == m_rewardEnchant10UI.animation)
			{
				getReward(10, (bool success) =>
				{
					m_rewardEnchant10UI.ShowEffect(()=>
					{
						Refresh();
					});
				});
			}
			else if(CollectionRewardUI.Animation.off == m_rewardEnchant10UI.animation)
			{
				SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "equip");
				showRewardDesc(10);
			}
		}
	}

    private bool isViewAwaken = false;
    /// <summary>
    /// Copied from CollectionPopupData, and gates the team bonus thumbnails in Select.
    /// </summary>
    private bool isTeamBonus
    {
        get;
        set;
    }
}
