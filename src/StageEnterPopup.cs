/*
 * Shows a stage-entry popup: SetPopupInfo copies the description and icon name from
 * StageEnterPopupData into the label and sprite, then passes on to the base popup.
 */
using UnityEngine;

public class StageEnterPopupData : PopupData
{
    public StageEnterPopupData(string desc, string iconFileName)
    {
        this.desc = desc;
        this.iconFileName = iconFileName;
    }
    public string iconFileName { get; protected set; }
    public string desc { get; protected set; }
}

public class StageEnterPopup : PopupUI
{
    public UILabel m_descLabel = null;
    public UISprite m_iconSprite = null;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        var _popupData = popupData as StageEnterPopupData;
        if (_popupData)
        {
            if (m_descLabel)
            {
                m_descLabel.text = _popupData.desc;
            }
            if (m_iconSprite)
            {
                m_iconSprite.spriteName = _popupData.iconFileName;
                // The sprite is resized to the atlas entry's own width and height, so each icon
                // appears at its native size rather than the widget's previous size.
                m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
                m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
