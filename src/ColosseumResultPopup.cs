/*
 * Result screen for a ranked PvP match. ColosseumResultPopupData carries the betting bonus, which
 * SetPopupInfo uses to show the betting win or loss block. It then reads the battle result from
 * BattleStage to play a sound, show the title and win effect, write the score change, build reward
 * cells and show the user's current tier. Layers are stacked with LowDepth offsets. Destroying it
 * ends the PvP stage and reopens the menu.
 */
using System;
using Spine.Unity;
using UnityEngine;

public class ColosseumResultPopupData : PopupData
{
    /// <summary>
    /// A positive bonus shows the win block and the amount, 0 shows the loss block, and a negative
    /// value such as the default -1 leaves both blocks hidden.
    /// </summary>
    public int BettingBonus = -1;

    public ColosseumResultPopupData(int bonus)
    {
        BettingBonus = bonus;
    }
}

public class ColosseumResultPopup : PopupUI
{
    [Header("Common")]
	public SkeletonAnimation m_titleSpine;
	public SkeletonAnimation m_winEffectSpine;
	public UIPanel m_layerPanel;

    [Header("Rank")]
    public UILabel m_rankPreScoreLabel;
    public UILabel m_rankCurrentScoreLabel;
    public AlignTools m_rankScoreAlignTools;

    [Header("Tier")]
    public UILabel m_tierLabel;
	public UISprite m_tierIconSprite;

    [Header("Reward")]
    public UIGrid m_rewardGrid;
    public GameObject m_rewardCellItem;
    public GameObject m_rewardEmptyObject;

    [Header("Betting")]
    public UIPanel m_bettingPanel;
    public SkeletonAnimation[] m_bettingSpines;
    public GameObject m_winBettingObject;
    public GameObject m_loseBettingObject;
    public UILabel m_bettingWinDescLabel;
    public UILabel m_bettingWinValueLabel;
    public AlignTools m_bettingAlignTools;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        ColosseumResultPopupData bettingResult = popupData as ColosseumResultPopupData;
        if(bettingResult)
        {
            if (m_winBettingObject)
            {
                m_winBettingObject.SetActive(0 < bettingResult.BettingBonus);
            }

            if (m_loseBettingObject)
            {
                m_loseBettingObject.SetActive(0 == bettingResult.BettingBonus);
            }

            if(0 <= bettingResult.BettingBonus)
            {
                for(int i = 0; i < m_bettingSpines.Length; i++ )
                {
                    Util.SetSpineDepth(m_bettingSpines[i], LowDepth + 3);
                }
            }

            if(0 < bettingResult.BettingBonus)
            {
                if(m_bettingWinDescLabel)
                {
                    // The description key comes from the betting type's integer value, e.g.
                    // BettingResultDesc_2.
                    m_bettingWinDescLabel.text = LangPack.Get(string.Format("BettingResultDesc_{0}", (int)UI_Singleton<PvpUI>.Instance.bettingType));
                }

                if(m_bettingWinValueLabel)
                {
                    m_bettingWinValueLabel.text = string.Format("{0}", bettingResult.BettingBonus);
                }

                if(m_bettingAlignTools)
                {
                    m_bettingAlignTools.SetAllign();
                }
            }

            if(m_bettingPanel)
            {
                m_bettingPanel.sortingOrder = LowDepth + 4;
                m_bettingPanel.depth = LowDepth + 4;
            }
        }

        var info = Lorneren.BattleStage.Instance.recordManager.resultInfo;
        string soundName = string.Format("vs_{0}", info.pvpResult == Lorneren.PVPResult.win ? "victory" : info.pvpResult.ToString());
        Debug.Log(soundName);
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, soundName);

        if (m_winEffectSpine)
        {
            m_winEffectSpine.gameObject.SetActive(info.pvpResult == Lorneren.PVPResult.win);
        }
        // Stacking order: win effect at LowDepth + 1, layer panel at + 2, title and betting spines
        // at + 3, betting panel at + 4.
        Util.SetSpineDepth(m_winEffectSpine, LowDepth + 1);
        Util.SetSpineDepth(m_titleSpine, LowDepth + 3);

        if(m_layerPanel)
        {
            m_layerPanel.sortingOrder = LowDepth + 2;
            m_layerPanel.depth = LowDepth + 2;
        }

		if (m_titleSpine)
        {
			m_titleSpine.initialSkinName = info.pvpResult == Lorneren.PVPResult.win ? "victory" : info.pvpResult.ToString();
            m_titleSpine.Initialize(true);
            m_titleSpine.state.SetAnimation(0, "start", false);
            m_titleSpine.state.AddAnimation(0, "idle", true, 0);
        }

        if (m_rankPreScoreLabel)
        {
            m_rankPreScoreLabel.text = string.Format(LangPack.Get("Score"), info.prevScore);
        }

        if (m_rankCurrentScoreLabel)
        {
            // The score template is chosen by result name; the win template also gets the absolute
            // score change, e.g. 1200 to 1230 passes 30, while other results pass only the current
            // score.
            string oper = LangPack.Get(string.Format("PvpScore{0}", info.pvpResult.ToString()));
            if(Lorneren.PVPResult.win != info.pvpResult)
            {
                m_rankCurrentScoreLabel.text = string.Format(oper, info.currentScore);
            }
            else
            {
                m_rankCurrentScoreLabel.text = string.Format(oper, info.currentScore, Mathf.Abs(info.prevScore - info.currentScore));
            }
        }

        if (m_rankScoreAlignTools)
        {
            m_rankScoreAlignTools.SetAllign();
        }

        bool bReward = false;
        if ((null != info.rewardInfos)
            && m_rewardCellItem && m_rewardGrid)
        {
            // Reward cells are built unless the only entry has rewardType 99; in that case, or
            // with no reward list, the empty placeholder shows instead.
            if((1 != info.rewardInfos.Length) ||
               (99 != info.rewardInfos[0].rewardType))
            {
                bReward = true;
                for (int i = 0; i < info.rewardInfos.Length; i++)
                {
                    // A clone is parented to the grid only if it has a ColosseumResultCell;
                    // Reposition then lays out all the cells together.
                    GameObject copyCell = GameObject.Instantiate(m_rewardCellItem);
                    ColosseumResultCell cell = copyCell.GetComponent<ColosseumResultCell>();
                    if (cell)
                    {
                        cell.cacheTransform.parent = m_rewardGrid.transform;
                        cell.cacheTransform.localScale = Vector3.one;
                        cell.Show(info.rewardInfos[i]);
                    }
                }
                if (m_rewardGrid)
                {
                    m_rewardGrid.Reposition();
                }
            }
        }

        if (m_rewardEmptyObject)
        {
            m_rewardEmptyObject.SetActive(!bReward);
        }

        TierData tierData = TierTable.GetData(DDUser.Instance.TierID);
        if (tierData)
        {
            if (m_tierIconSprite)
            {
                m_tierIconSprite.spriteName = tierData.IconFileName;
                // Resizes the icon to the atlas sprite's own pixel size.
                m_tierIconSprite.width = m_tierIconSprite.GetAtlasSprite().width;
                m_tierIconSprite.height = m_tierIconSprite.GetAtlasSprite().height;
            }

            if (m_tierLabel)
            {
                // The first-rank tier has its own text; other tiers format their Range into the
                // PvpRank template.
                m_tierLabel.text = (tierData.id == TierTable.RANK_FIRST_ID) ? LangPack.Get("PvpRankFirst") : string.Format(LangPack.Get("PvpRank"), tierData.Range);
            }
        }

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Lorneren.BattleStage.HasInstance)
        {
            Lorneren.BattleStage.Instance.PVPEnd();
        }

        if (UI_Singleton<PvpUI>.HasInstance)
        {
            UI_Singleton<PvpUI>.Instance.ShowMenuPopup();
        }
    }

    public void onClickToMain()
    {
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		HideUI();
    }

    public void onClickRanking()
    {
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		DDUser.Instance.ShowRankingPopup();
    }
}
