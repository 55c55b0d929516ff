using UnityEngine;
using Spine.Unity;

/// <summary>
/// 드래곤 진화 팝업의 팝업 정보이다.
/// </summary>
public class DragonEnchantPopupData : PopupData
{
    /// <summary>
    /// 현재 선택된 드래곤 객체
    /// </summary>
    public Unit dragon;
    /// <summary>
    /// 드래곤 상세 정보 팝업
    /// </summary>
    public DragonDetailInfoPopup dragonDetailInfoPopup;
    /// <summary>
    /// 생성자
    /// </summary>
    public DragonEnchantPopupData(Unit dragon, DragonDetailInfoPopup dragonDetailInfoPopup)
    {
        // Keeps the detail popup so the enchant popup can refresh it after changes.
        this.dragon = dragon;
        this.dragonDetailInfoPopup = dragonDetailInfoPopup;
    }
}
