/*
 * Shows the cost and success chance of taking one spirit to its next enchant level, and runs the
 * enchant request. Refresh recomputes everything from the spirit and the tables, sets m_lackType
 * and m_valid, and shows or hides the ad rate-up widgets. onClick posts the enchant and passes the
 * server's outcome to showEnchantEffect, which waits for a Spine event and then plays the success,
 * fail or destroy effects and refreshes. A destroy clears the popup's spirit and hides the detail
 * popup. The enchant point popup can be opened from here, and this popup refreshes when that one
 * is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Animation;
using SA.Common.Pattern;


/// <summary>
/// Carries the spirit to enchant and a detail popup that is hidden when the enchant destroys the
/// spirit.
/// </summary>
public class SpiritEnchantPopupData : PopupData
{
	public Spirit spirit;
	public PopupUI detailPopup;

	public SpiritEnchantPopupData (Spirit sp, PopupUI detailPopup)
	{
		spirit							= sp;
		this.detailPopup				= detailPopup;
	}
}


public class SpiritEnchantPopup : PopupUI
{
	public SpiritInfoUI m_spiritInfoUI;
	public SpiritStatUI m_spiritStatUI;
	public UILabel m_pointValueLabel;
	public UILabel m_eggValueLabel;
	public UILabel m_divineStoneValueLabel;
	public UILabel m_enchantRateLabel;

	public dhUIButton m_buttonUI;

	[Header("Effect")]
	public UISprite m_enchantEffectSprite;
	public UISprite m_enchantEffectOnSprite;
	public TweenAlpha m_enchantEffectTweenAlpha;
	public Spine.Unity.SkeletonAnimation m_enchantScrollEffectSpine;
	public Spine.Unity.SkeletonAnimation m_enchantScrollEffectSpine_main;
	public Spine.Unity.SkeletonAnimation m_enchantFailEffectSpine;
	public Spine.Unity.SkeletonAnimation m_ghostSpine;

	[Header("Particle")]
	public GameObject m_particleObject;
	public ParticleSystem m_particle;
	public ParticleSystem m_destroyParticle;
	public ParticleSystems[] m_particleSystems;
	/// <summary>
	/// Set by the first showEnchantEffect, so the particle sort order is applied only once for each
	/// popup instance.
	/// </summary>
	private bool isInitDepth;

	[Header("AD")]
	public Spine.Unity.SkeletonAnimation m_adEffectSpine;
	public GameObject m_adOnObject;
	public GameObject m_adOffObject;
	public UILabel[] m_adRateLabels;
	public UILabel m_adOffCountLabel;
	
	private AdvertisementData m_adData;
	/// <summary>
	/// Called with true after the success effect is hidden or the destroy ghost animation
	/// completes; every call is guarded by a null check.
	/// </summary>
	System.Action<bool> m_finishedCallback;
	/// <summary>
	/// The target level saved at click time (current Enchant plus one), so the chat messages name
	/// the level that was attempted.
	/// </summary>
	private int m_memoryEnchant;

	private SpiritEnchantPopupData m_popupData;
	/// <summary>
	/// False when any cost is short or a request is in flight. onClick posts only while it is true,
	/// and Refresh recomputes it whenever a spirit is present.
	/// </summary>
	private bool m_valid;
	private LackType m_lackType = LackType.None;
	
	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		m_popupData						= popupData as SpiritEnchantPopupData;
		if(m_popupData)
		{
			if(m_enchantEffectSprite)
				m_enchantEffectSprite.spriteName		= string.Format("attribute_{0}_off", m_popupData.spirit.SpiritData.Elemental.ToString().ToLower());
			if(m_enchantEffectOnSprite)
				m_enchantEffectOnSprite.spriteName		= string.Format("attribute_{0}_on", m_popupData.spirit.SpiritData.Elemental.ToString().ToLower());
		}

		if(m_spiritInfoUI)
			m_spiritInfoUI.SetDepth(LowDepth + 1);

		Util.SetSpineDepth(m_enchantScrollEffectSpine,		LowDepth + 2);
		Util.SetSpineDepth(m_enchantScrollEffectSpine_main,	LowDepth + 2);
		Util.SetSpineDepth(m_enchantFailEffectSpine,		LowDepth + 3);
		Util.SetSpineDepth(m_ghostSpine,					LowDepth + 3);
		Util.SetSpineDepth(m_adEffectSpine,					LowDepth + 5);
		m_adData						= AdvertisementTable.GetData(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID);
		if(m_adData != null && m_adData.RewardId != null)
		{
			for(int i = 0, j = m_adRateLabels.Length ; i < j ; ++i)
			{
				m_adRateLabels[i].text	= string.Format(LangPack.Get("AdvertisementRateEnchant"), m_adData.RewardId[0]);
			}
		}

		Refresh();
		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

	public override void Refresh()
	{
		base.Refresh();
		bool showAdEffect				= false;

		bool buttonEnabled 				= true;
		// m_popupData must be set here, though its spirit may be null after a destroy, in which
		// case the else branch runs.
		Spirit spirit 					= m_popupData.spirit;
		if(m_spiritInfoUI)
			m_spiritInfoUI.Show(spirit);
		if(spirit)
		{
			if(m_spiritStatUI)
				m_spiritStatUI.Show(spirit.stats, spirit.Enchant);

			m_valid						= true;
			m_lackType					= LackType.None;

			var enchantData				= SpiritEnchantTable.GetData(spirit.Enchant + 1, spirit.SpiritData.grade);
			var materialData			= SpiritMaterialTable.GetData(SpiritMaterialData.Type.Enchant, spirit.SpiritData.grade);
			if(materialData)
			{
				if(m_pointValueLabel)					
				{
					int needPoint		= enchantData ? enchantData.NeedPoint : 0;
					int chracterKarma	= spirit.EnchantPoint;
					// For example, 40 owned points against 50 needed shows (40/50) in the E33131
					// tag and marks EnchantPoint. When several costs are short, m_lackType keeps
					// the last one checked, while m_valid is false in every case.
					m_pointValueLabel.text = string.Format(needPoint > chracterKarma ? 		"([E33131]{0}[-]/{1})" 	: 						"([21ff31]{0}[-]/{1})",
															chracterKarma,	needPoint);
					if(needPoint > chracterKarma)
					{
						m_lackType		= LackType.EnchantPoint;
						m_valid			= false;
					}
				}
				if(m_eggValueLabel)					
				{
					int getinvetorymallcnt 	= DDUser.Instance.GetInventoryItemCount(ItemType.EggPiece);
					int undergo				= enchantData ? materialData.GetValue(MessageTakeType.item, Config.ITEM_ID_EGG_PIECE) : 0;
					m_eggValueLabel.text 	= string.Format(undergo > getinvetorymallcnt ? 	"([E33131]{0}[-]/{1})" 	: 								"([21ff31]{0}[-]/{1})", 	getinvetorymallcnt, undergo);
					if(undergo > getinvetorymallcnt)
					{
						m_lackType			= LackType.EggPiece;
						m_valid				= false;
					}
				}
				if(m_divineStoneValueLabel)					
				{
					int getinvetorymallcnt 	= DDUser.Instance.GetInventoryItemCount(ItemType.DivineStone);
					int undergo				= enchantData ? materialData.GetValue(MessageTakeType.item, Config.ITEM_ID_DIVINE_STONE) : 0;
					m_divineStoneValueLabel.text = string.Format(undergo > getinvetorymallcnt ? 	"([E33131]{0}[-]/{1})" 	: 							"([21ff31]{0}[-]/{1})", 	getinvetorymallcnt, undergo);
					if(undergo > getinvetorymallcnt)
					{
						m_lackType			= LackType.DivineStone;
						m_valid				= false;
					}
				}

				if(m_buttonUI)
				{
					// The button shows the gold amount from the material row.
					m_buttonUI.SetValue(string.Format("{0}", materialData.GetValue(MessageTakeType.gold)));
				}
			}

			if(enchantData && m_enchantRateLabel)
			{
				Buff buff				= DDUser.Instance.BuffPool.GetBuff(BuffType.Enchant);
				// The buff variant of the text is chosen when an Enchant buff exists, and it gets
				// the base rate plus the buff value formatted to at most two decimals. The
				// combined rate is base plus buff; for example, 60 plus a buff of 10 gives 70.
				var stringBuilder 		= new System.Text.StringBuilder(string.Format(LangPack.Get(buff != null ? "EnchantSuccessRateBuff" : "EnchantSuccessRate"), enchantData.SuccessRate, buff != null ? buff.value.ToString("0.##") : string.Empty));
				float enchantRate		= enchantData.SuccessRate;
				if(buff != null)
					enchantRate			+= buff.value;
				
				// The ad bonus is appended and its effect shown only when all of these hold: the
				// combined rate is below 100, the ad record exists with at least one view, a
				// rate-up ticket is held, and ad reward data has loaded.
				if(100 > enchantRate &&
					DDUser.Instance.Advertisements.ContainsKey(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID) &&
					0 < DDUser.Instance.Advertisements[Config.ADVERTISEMENT_DRAGON_ENCHANT_ID].viewCount &&
					0 < Wealth.Instance.enchantRateUpTicket &&
					m_adData != null && m_adData.RewardId != null)
				{
					showAdEffect		= true;
					stringBuilder.Append(string.Format(" [21FF31FF]+ {0}%[-]", m_adData.RewardId[0]));
				}

				m_enchantRateLabel.text = stringBuilder.ToString();
			}

			// Enabled only when a row for the next level exists.
			buttonEnabled				= enchantData;
		}
		else
		{
			if(m_enchantRateLabel)
				m_enchantRateLabel.text = "...";
		}
		if(m_buttonUI)
			m_buttonUI.Enabled 			= spirit && buttonEnabled;

		// The on object shows while views are below the limit and no ticket is held. The off
		// object shows when the limit is reached or a ticket is held. Both require a spirit. For
		// example, limit 5 with 5 views shows the off object and (5/5).
		int adViewCount					= 0;
		int adLimitCount				= 0;
		if(m_adData != null)
		{
			adLimitCount				= m_adData.limitCount;
		}
		if(DDUser.Instance.Advertisements.ContainsKey(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID))
		{
			var ad						= DDUser.Instance.Advertisements[Config.ADVERTISEMENT_DRAGON_ENCHANT_ID];
			if(ad)
			{
				adViewCount				= ad.viewCount;
			}
		}
		if(m_adOnObject)
		{
			m_adOnObject.SetActive(adLimitCount > adViewCount && 0 >= Wealth.Instance.enchantRateUpTicket && m_popupData && m_popupData.spirit);
		}
		if(m_adOffObject)
		{
			m_adOffObject.SetActive((adLimitCount <= adViewCount || 0 < Wealth.Instance.enchantRateUpTicket )&& m_popupData && m_popupData.spirit);
		}
		if(m_adOffCountLabel)
		{
			m_adOffCountLabel.text		= string.Format("({0}/{1})", adViewCount, adLimitCount);
		}
		if(m_adEffectSpine)
			m_adEffectSpine.gameObject.SetActive(showAdEffect);
	}

	void showEnchantEffect(EnchantSuccessType enchantSuccess)
	{
		// Particle systems are ordered at LowDepth + 3, the same depth as the fail and ghost
		// spines.
		if(!isInitDepth)
		{
			isInitDepth					= true;
			for(int i = 0, j = m_particleSystems.Length ; i < j ; ++i)
				m_particleSystems[i].SetOrder(LowDepth + 3);
		}
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_ready");

		if(m_enchantScrollEffectSpine)
		{
			m_enchantScrollEffectSpine.gameObject.SetActive(true);
			m_enchantScrollEffectSpine.Initialize(true);
			m_enchantScrollEffectSpine.state.SetAnimation(0, "animation", false);
			// The outcome is acted on only for a Spine event whose text is "event". An outcome
			// value that is not success, fail or destroy plays only the scroll animation.
			m_enchantScrollEffectSpine.state.Event	+= delegate(Spine.TrackEntry trackEntry, Spine.Event e)
			{
				if(e.ToString().Equals("event"))
				{
					// Success shows the particles, the alpha tween and the main scroll spine at
					// double speed. After 1.2 s, hideEnchantEffect reverses the tween and fires
					// the callback, and after 0.3 s Refresh runs through Invoke by method name.
					if(enchantSuccess == EnchantSuccessType.success)
					{
						SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_success");
						
						if(m_particleObject)
							m_particleObject.SetActive(true);

						if(m_particle)
						{
							m_particle.gameObject.SetActive(true);
							m_particle.Play();
						}

						if(m_enchantEffectTweenAlpha)
							m_enchantEffectTweenAlpha.PlayForward();

						Invoke("hideEnchantEffect", 1.2f);

						if(m_enchantScrollEffectSpine_main)
						{
							m_enchantScrollEffectSpine_main.gameObject.SetActive(true);
							m_enchantScrollEffectSpine_main.timeScale		= 2;
							m_enchantScrollEffectSpine_main.Initialize(true);
							m_enchantScrollEffectSpine_main.state.SetAnimation(0, "animation", false);
						}

						UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfEnchantSuccess"), m_popupData.spirit.SpiritData.ChatColor, m_popupData.spirit.SpiritData.name, m_memoryEnchant));
						Invoke("Refresh", 0.3f);
					}
					else if(enchantSuccess == EnchantSuccessType.fail)
					{
						// Fail plays its spine, then hides the effect and refreshes right away.
						SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_fail");

						if(m_enchantFailEffectSpine)
						{
							m_enchantFailEffectSpine.gameObject.SetActive(true);
							m_enchantFailEffectSpine.Initialize(true);
							m_enchantFailEffectSpine.state.SetAnimation(0, "animation", false);
						}
						hideEnchantEffect();
						Refresh();
						UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfEnchantFail"), m_popupData.spirit.SpiritData.ChatColor, m_popupData.spirit.SpiritData.name, m_memoryEnchant));
					}
					else if(enchantSuccess == EnchantSuccessType.destroy)
					{
						// The chat line reads the spirit before it is set to null. With the spirit
						// cleared, Refresh takes its no-spirit branch, which disables the button
						// and both ad objects. The finished callback waits for the ghost animation
						// to complete.
						SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_extinct");

						if(m_destroyParticle)
						{
							m_destroyParticle.gameObject.SetActive(true);
							m_destroyParticle.Play();
						}
						
						if(m_ghostSpine)
						{
							m_ghostSpine.gameObject.SetActive(true);
							m_ghostSpine.Initialize(true);
							m_ghostSpine.state.SetAnimation(0, "animation", false);
							m_ghostSpine.state.Complete	+= delegate(Spine.TrackEntry entry)
							{
								if(m_finishedCallback != null)
									m_finishedCallback(true);
							};
						}

						UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfEnchantFail"), m_popupData.spirit.SpiritData.ChatColor, m_popupData.spirit.SpiritData.name, m_memoryEnchant));
						m_popupData.spirit				= null;
						Refresh();

						if(m_popupData.detailPopup)
							m_popupData.detailPopup.HideUI();
					}
				}
			};
		}
	}
	void hideEnchantEffect()
	{
		if(m_enchantEffectTweenAlpha)
			m_enchantEffectTweenAlpha.PlayReverse();

		if(m_finishedCallback != null)
			m_finishedCallback(true);
	}

	public void onClick()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		// A shortage recorded by the last Refresh shows a message and takes priority over posting.
		if(m_lackType != LackType.None)
		{
			var data					= new CommonMessagePopupData(string.Format(LangPack.Get("LackDesc"), LangPack.Get(m_lackType.ToString())));
			ShowPopup(PopupType.CommonMessagePopup, data);
		}
		else if(m_popupData && m_popupData.spirit && m_valid)
		{
			// m_valid stays false until Refresh runs along the effect path after a reply that
			// carries a result.
			m_memoryEnchant				= m_popupData.spirit.Enchant + 1;
			m_valid						= false;
			Singleton<DDWWW>.Instance.Post(Config.URL_SOUL_ENCHANT, new System.Collections.Generic.Dictionary<string, object>{
				{"hasSoulId", 			m_popupData.spirit.Key},
			}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			{
				if(data.GetInt("success") == 1)
				{
					JSONObject jsonResult 	= data.GetJSONObject("result");
					if(jsonResult != null)
					{
						// The integer is cast straight to EnchantSuccessType; the player's power
						// is updated whatever the outcome.
						EnchantSuccessType enchantSuccess	= (EnchantSuccessType)jsonResult.GetInt("enchantSuccess");
						showEnchantEffect(enchantSuccess);

						if(UI_Singleton<GameLayer>.Instance.PlayerUI)
						{
							UI_Singleton<GameLayer>.Instance.PlayerUI.UpdatePower();
						}
					}
				}
			}, true);
		}
	}

	public void onClickEnchantAd()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		CommonIndicatorManager.instance.Show();
		AdvertisementManager.instance.ShowAd(AdvertisementData.Type.Enchant, delegate(bool success) {
			CommonIndicatorManager.instance.Hide();
			if(success)
			{
				SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "open");
				// The view is reported only when Config.isServer is set and ad data exists.
				// Refresh runs on any reply, so the view count and widgets update.
				if(Config.isServer && m_adData != null)
				{
					Singleton<DDWWW>.Instance.Post(Config.URL_ADVERTISEMENT, new Dictionary<string, object>
					{
						{ "advertisementId", m_adData.id },
					}, delegate(global::DDWWW.HttpStatus httpStatus, JSONObject data)
					{
						if (data.GetInt("success") == 1)
						{
							var result 		= data.GetJSONObject("result");
						}
						Refresh();
					}, true);
				}
			}
		});
	}

	public void onClickEnchantPointPlus()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		if(m_popupData.spirit)
		{
			// When the point popup is destroyed, Refresh picks up the spirit's new enchant points
			// and costs.
			var data						= new SpiritEnchantPointPopupData(m_popupData.spirit);
			PopupUI popupUI					= ShowPopup(PopupType.SpiritEnchantPointPopup, data);
			popupUI.onDestoryCallback	= delegate() {
				Refresh();
			};
		}
	}

}
