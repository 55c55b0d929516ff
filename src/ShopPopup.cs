/*
 * Shows the shop as tabs and rebuilds the whole cell list from ShopTable each time the tab
 * changes. SetPopupInfo picks the starting tab from the popup data, which refreshes at once,
 * before the base setup runs. Refresh destroys the previous cells, picks the ShopData type and
 * prefab for the tab, creates one cell per row and lays them out in the grid. The tab buttons play
 * a click sound and rebuild only when a different tab is chosen. ShowPackageInfoPopup is a static
 * helper that routes a package to one of three info popups.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop: one tab per ShopTable type. Gold and item rows are bought with wealth (ShopGoldCell),
/// diamonds through the store (ShopDiaCell), packages open their info popup (ShopPackageCell).
/// </summary>
public class ShopPopup : PopupUI
{
    public enum ShopTabMenu
    {
        Gold,
        Dia,
        Item,
        Package,
    }

    public GameObject m_goldCellItem;
    public GameObject m_diaCellItem;
    public GameObject m_packageCellItem;
    public UIGrid m_grid;
    /// <summary>
    /// Indexed by ShopTabMenu value; only the object whose index equals the current tab is active.
    /// </summary>
    public GameObject[] m_tabSelectObjects;

    /// <summary>
    /// Every cell the last Refresh created; all of them are destroyed at the start of the next one.
    /// </summary>
    List<GameObject> m_cells = new List<GameObject>();

    public ShopTabMenu CurrentTab { get; protected set; }

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        ShopPopupData data = popupData as ShopPopupData;
        // Without a ShopPopupData the shop opens on the Gold tab.
        SetTabMenu(data ? data.tab : ShopTabMenu.Gold);
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void SetTabMenu(ShopTabMenu tab)
    {
        CurrentTab = tab;
        for (int i = 0; i < m_tabSelectObjects.Length; i++)
        {
            if (m_tabSelectObjects[i])
            {
                m_tabSelectObjects[i].SetActive(i == (int)tab);
            }
        }
        Refresh();
    }

    public override void Refresh()
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            Destroy(m_cells[i]);
        }
        m_cells.Clear();

        // Gold is the default. The Item tab changes only the type and keeps the gold prefab, so
        // item rows use ShopGoldCell.
        ShopData.Type type = ShopData.Type.Gold;
        GameObject cellItem = m_goldCellItem;
        if (CurrentTab == ShopTabMenu.Dia)
        {
            type = ShopData.Type.Diamond;
            cellItem = m_diaCellItem;
        }
        else if (CurrentTab == ShopTabMenu.Item)
        {
            type = ShopData.Type.Item;
        }
        else if (CurrentTab == ShopTabMenu.Package)
        {
            type = ShopData.Type.Package;
            cellItem = m_packageCellItem;
        }

        List<ShopData> datas = ShopTable.GetData(type);
        for (int i = 0; i < datas.Count; i++)
        {
            GameObject go = Instantiate(cellItem) as GameObject;
            // Without a grid, cells go directly under the popup.
            go.transform.parent = m_grid ? m_grid.transform : transform;
            go.transform.localScale = Vector3.one;
            // Every prefab must carry an AbstractShopCell, or this line fails.
            go.GetComponent<AbstractShopCell>().Show(datas[i]);
            m_cells.Add(go);
        }

        if (m_grid)
        {
            m_grid.Reposition();
        }
        base.Refresh();
    }

    public void onClickGoldTab()
    {
        onClickTab(ShopTabMenu.Gold);
    }

    public void onClickDiaTab()
    {
        onClickTab(ShopTabMenu.Dia);
    }

    public void onClickItemTab()
    {
        onClickTab(ShopTabMenu.Item);
    }

    public void onClickPackageTab()
    {
        onClickTab(ShopTabMenu.Package);
    }

    void onClickTab(ShopTabMenu tab)
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        // Tapping the tab already shown plays the sound but does not rebuild.
        if (CurrentTab != tab)
        {
            SetTabMenu(tab);
        }
    }

    /// <summary>
    /// Opens the info popup that ShopData.popupType names for a package.
    /// </summary>
    public static PopupUI ShowPackageInfoPopup(ShopData data, System.Action buyCallback)
    {
        // Goal and EqualRepeat have their own popups; any other popupType gets the plain package
        // info popup.
        if (data.popupType == ShopData.PopupType.Goal)
        {
            return ShowPopup(PopupType.ShopPackageInfoGoalRepeatPopup, new ShopPackageInfoGoalRepeatPopupData(data, buyCallback));
        }
        else if (data.popupType == ShopData.PopupType.EqualRepeat)
        {
            return ShowPopup(PopupType.ShopPackageInfoEqualRepeatPopup, new ShopPackageInfoEqualRepeatPopupData(data, buyCallback));
        }
        return ShowPopup(PopupType.ShopPackageInfoPopup, new ShopPackageInfoPopupData(data, buyCallback));
    }
}
