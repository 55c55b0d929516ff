/*
 * Shows one mailbox message with its title in the user's language, a reward icon, reward text and
 * the time left, and claims the reward through the server. Show fills every widget from the
 * Message and stores it along with the owning popup. onClickGetReward later uses both to post the
 * claim, remove the message and refresh the popup. Hide and Show toggle the cell for reuse through
 * status, while Remove destroys it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MessageCell : RHMonoBehaviour
{
	public enum Status
	{
		Show,
		Cache,
        None
	}

    public UILabel m_titleLabel;
    public UILabel m_remainTimeLabel;
    public UILabel m_valueLabel;
    public UISprite m_iconSprite;
    public UISprite m_rewardIconSprite;
    public UIGrid m_rewardGrid;
    public ItemIconUI m_iconUI;
    public GameObject m_rewardButton;
	public UISprite m_rewardButtonSprite;

    private Message m_message;
    private MessagePopup m_popup;

    public Status status = Status.None;

    /// <summary>
    /// Entries are picked by the integer value of MessageTakeType, so their order follows that
    /// enum.
    /// </summary>
    private readonly string[] iconFileNames = new string[] {
		"shop_gold", // 골드
		"shop_dia_1", // 다이아
		"icon_gift", // 아이템
		"shop_egg",// 드래곤
		"icon_recruit", // 채용
		"shop_scroll", // 조합 레시피
		"shop_egg",		
		"shop_egg",
		"setting_icon_6", // 막탑
	"icon_ad", // 광고
	"icon_gold_ticket", // 골드스테이지 티켓
	"icon_tower_ticket" // 무한의 탑 티켓
	};
    /// <summary>
    /// Indexed by a take type cast to int, so only types whose value is 0 or 1 find an entry here.
    /// </summary>
    private readonly string[] rewardIconFileNames = new string[] {
		"icon_gold", // 골드
		"icon_dia" // 다이아
	};

    public void Show(Message message, MessagePopup popup)
    {
        status = Status.Show;
        cacheGameObject.SetActive(true);
        m_message = message;
        m_popup = popup;
        if(m_titleLabel)
        {
            // Traditional Chinese needs more than one character and Korean at least one; any other
            // language, or a text that is too short, falls back to English.
            if(LangPack.langCode == LangPack.LangCode.cht && 1 < message.textChiT.Length)
            {
                m_titleLabel.text = message.textChiT;
            }
            else if(LangPack.langCode == LangPack.LangCode.ko && 0 < message.text.Length)
            {
                m_titleLabel.text = message.text;
            }
            else
            {
                m_titleLabel.text = message.textEng;
            }
        }
        if(m_iconSprite)
        {
            // Only these take types use the plain icon sprite; items and dragons use m_iconUI
            // instead.
            m_iconSprite.cachedGameObject.SetActive(message.takeType == MessageTakeType.gold ||
                                                    message.takeType == MessageTakeType.diamond ||
                                                    message.takeType == MessageTakeType.interviewTicket ||
                                                    message.takeType == MessageTakeType.coupon ||
                                                    message.takeType == MessageTakeType.ad ||
                                                    message.takeType == MessageTakeType.goldStageTicket ||
                                                    message.takeType == MessageTakeType.infiniteTowerTicket);
            if(m_iconSprite.cachedGameObject.activeSelf)
            {
                m_iconSprite.spriteName = iconFileNames[(int)message.takeType];
                // The sprite is sized to its atlas entry, and diamonds are then scaled to 0.75 of
                // that size.
                m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
                m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
                m_iconSprite.cachedTransform.localScale = (message.takeType == MessageTakeType.diamond ? new Vector3(0.75f, 0.75f, 1.0f) : Vector3.one);
            }
        }
        if(m_iconUI)
        {
            m_iconUI.cacheGameObject.SetActive(message.takeType == MessageTakeType.item || message.takeType == MessageTakeType.dragon);
            if(message.takeType == MessageTakeType.item)
            {
                var data = ItemTable.GetData(message.takeId);
                m_iconUI.Show(data);
            }
            else if(message.takeType == MessageTakeType.dragon)
            {
                var data = DragonTable.GetData(message.takeId);
                // An unknown dragon id shows nothing. Otherwise reinforcement 3 shows the EggID
                // entry and reinforcement 4 shows the dragon itself.
                if(data)
                {
                    // 보상 받기 드래곤이 4성이상(각성) 이라면 레벨에 맞춰 아이콘 출력
                    m_iconUI.Show(4 <= message.reinforcement ? data : DragonTable.GetData(data.EggID));
                }
            }
        }
        if(m_rewardIconSprite)
        {
            // Only gold, diamond and ad messages show a currency icon beside the value.
            m_rewardIconSprite.cachedGameObject.SetActive(message.takeType == MessageTakeType.gold ||
                                                          message.takeType == MessageTakeType.diamond ||
                                                          message.takeType == MessageTakeType.ad);
            if(m_rewardIconSprite.cachedGameObject.activeSelf)
            {
				// 광고는 다이아 아이콘으로 통일
				int iconIndex = (message.takeType == MessageTakeType.ad) ? (int)MessageTakeType.diamond : (int)message.takeType;
                m_rewardIconSprite.spriteName = rewardIconFileNames[iconIndex];
            }
        }
        if(m_valueLabel)
        {
			if (message.takeType == MessageTakeType.item)
            {
                // The description key is built from the take type's name, for example
                // MessageDesc_item, and is filled with the item name and count.
                m_valueLabel.text = string.Format(LangPack.Get(string.Format("MessageDesc_{0}", message.takeType)), ItemTable.GetData(message.takeId).name, message.takeNumber);
            }
            else if (message.takeType == MessageTakeType.dragon)
            {
                // message의 여러 데이터 가공해서 보상 받기 드래곤의 이름 설정
                var data = DragonTable.GetData(message.takeId);
                // The text is the reinforcement with a plus sign, then a name; for example,
                // reinforcement 2 gives +2 followed by the egg's name.
                if(data)
                {
                    //레보가 4보다 작으면 EggID 조회해서 출력
                    m_valueLabel.text = string.Format("+{0} {1}", message.reinforcement,
                                                      4 <= message.reinforcement ? data.name : DragonTable.GetData(data.EggID).name);
                }
            }
			else if (message.takeType == MessageTakeType.interviewTicket)
			{
				m_valueLabel.text = string.Format(LangPack.Get(string.Format("MessageDesc_{0}", message.takeType)), message.takeNumber );
			}
			else if (message.takeType == MessageTakeType.coupon)
			{
				// Coupon messages show their content text as is, and further down they hide the
				// time and the reward button.
				m_valueLabel.text = message.content;
			}
            else if(message.takeType == MessageTakeType.ad)
            {
                // Ad messages borrow the diamond description text.
                m_valueLabel.text = string.Format(LangPack.Get(string.Format("MessageDesc_{0}", MessageTakeType.diamond)), message.takeNumber);
            }
            else
            {
                m_valueLabel.text = string.Format(LangPack.Get(string.Format("MessageDesc_{0}", message.takeType)), message.takeNumber);
            }
        }
        if(m_rewardGrid)
        {
            m_rewardGrid.Reposition();
        }
        if(m_remainTimeLabel)
        {
			m_remainTimeLabel.cachedGameObject.SetActive( message.takeType != MessageTakeType.coupon );

			if( message.takeType != MessageTakeType.coupon )
			{
				// Time left is dateEnd minus the current time. A day or more shows days and hours,
				// so 1 day 5 hours 30 minutes gives 1 and 5. One to 24 hours shows hours and
				// minutes. Under an hour shows minutes, and a negative span after expiry also
				// lands there.
				var span = message.dateEnd - Timef.time;
				if(1 <= span.TotalDays)
				{
                    m_remainTimeLabel.text = string.Format(LangPack.Get("MessageRemainTime"), span.Days, span.Hours % 24);
				}
				else if(1 <= span.TotalHours && 24 > span.TotalHours)
				{
                    m_remainTimeLabel.text = string.Format(LangPack.Get("MessageRemainTimeHour"), span.Hours % 24, span.Minutes % 60);
				}
				else if(1 > span.TotalHours)
				{
                    m_remainTimeLabel.text = string.Format(LangPack.Get("MessageRemainTimeMinute"), span.Minutes % 60);
				}
			}
		}
		if(m_rewardButton)
		{
            m_rewardButton.SetActive(message.takeType != MessageTakeType.coupon);
		}
		if(m_rewardButtonSprite)
		{
            // Ad messages get a green button and all others a beige one.
            m_rewardButtonSprite.spriteName = message.takeType == MessageTakeType.ad ? "btn_green" : "btn_beige";
		}
    }

    public void onClickGetReward()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "get", false);
        // The claim is sent only in server mode with a message bound; otherwise the tap only plays
        // the sound.
        if(Config.isServer && m_message)
        {
            DDUser.Instance.SynchronizationPost(
                Config.URL_MESSAGE_RECEIVE,
                new Dictionary<string, object>
                {
                    {"messageId", m_message.id}
                },
                (httpStatus, data) => {
                // Nothing changes unless the server reports success 1.
                if(data.GetInt("success") == 1)
                {
                    // For an ad reward, the ad is started and its reward is posted only if the ad
                    // succeeds. The message is removed and the popup refreshed without waiting for
                    // the ad.
                    if(m_message.takeType == MessageTakeType.ad)
                    {
                        var adData = AdvertisementTable.GetData(m_message.takeId);
                        if(adData)
                        {
                            AdvertisementManager.instance.ShowAd(AdvertisementData.Type.Message, success=>
                                                                 {
                                if(success)
                                {
                                    AdvertisementManager.instance.PostOnReward(adData, null);
                                }
                            });
                        }
                    }
                    DDUser.Instance.RemoveMessage(m_message);

                    if(m_popup)
                        m_popup.Refresh();
                }
            }, true);
        }
    }
	
    public void Hide()
    {
        // Cache marks the hidden cell as free for the next Show.
        status = Status.Cache;
        cacheGameObject.SetActive(false);
    }
	
    public void Remove()
    {
        // DestroyImmediate removes the object at once instead of at the end of the frame.
        DestroyImmediate(gameObject);
    }
}
