/*
 * Shop cell for gold bought with in-game currency. For layout, it writes the price on the button
 * and realigns it. A click opens a purchase confirmation popup. Its confirm action either shows a
 * shortage popup that can jump to the Dia tab, or plays the buy sound, sends the buy request and
 * closes the confirmation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopGoldCell : AbstractShopCell {

    public AlignTools m_alignTools;

    override protected void _SetLayout() {
        
        base._SetLayout();
        if (Data) {
            if (m_button) {
                // The price is printed without digit grouping.
                m_button.SetValue(string.Format("{0}", Data.Price));
            }
            if (m_alignTools) {
                m_alignTools.SetAllign();
            }
        }
    }

    public override void onClick() {
        base.onClick();
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (Data) {
            // Declared before ShowPopup so the confirm callback and the nested shortage callback
            // can close the popup it returns.
            PopupUI purchaseConfirmPopup = null;
            PurchaseConfirmPopupData popupData = new PurchaseConfirmPopupData(LangPack.Get("ConfirmPurchase"), string.Format(LangPack.Get("ConfirmPurchaseGold"), Data.name), (int)Data.Price, Data.priceType);
            purchaseConfirmPopup = PopupUI.ShowPopup(PopupType.PurchaseConfirmPopup, popupData, delegate () {
                // Compares the price, truncated to int, with Wealth.Instance.Cash. For example, a
                // price of 100 with 99 cash opens the shortage popup.
                if ((int)Data.Price > Wealth.Instance.Cash) {

                    SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString());
                    CommonConfirmPopupData commonPopupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackDiaDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
                    PopupUI.ShowPopup(PopupType.CommonConfirmPopup, commonPopupData, () => {
                        // Going to the shop first closes the purchase confirmation, then switches
                        // the shop to its Dia tab.
                        if (purchaseConfirmPopup) {
                            purchaseConfirmPopup.HideUI();
                        }
                        DDUser.SelectShopMenu(ShopPopup.ShopTabMenu.Dia);
                    }, null);
                } else {
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy");
                    // The buy request is sent only when Config.isServer is set. The confirmation
                    // closes either way, without waiting for the reply.
                    if (Config.isServer) {
                        DDUser.Instance.SynchronizationPost(Config.URL_PRODUCT_BUY, new Dictionary<string, object> {
                            { "productId", Data.id},
                            { "number",  1    },
                        }, delegate (DDWWW.HttpStatus _httpStatus, JSONObject _data) {
                            if (_data.GetInt("success") == 1) {
                                JSONObject resultJSON = _data.GetJSONObject("result");
                                if (resultJSON != null) {
                                }
                            }
                        }, true);
                    }
                    if (purchaseConfirmPopup) {
                        purchaseConfirmPopup.HideUI();
                    }
                }
            }, null);
        }
    }
}
