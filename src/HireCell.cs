/*
 * Drives one recruit slot. Set binds a Hire record and its dragon's table data. Refresh redraws
 * the normal (persuade) and special (paid) buttons from that record. The click handlers post a
 * persuade or buy request. On server success a ready Spine animation plays, and its event triggers
 * the result animation, stamp and redraw. m_hirePopup.Enabled acts as a shared busy flag: it is
 * cleared while a request is in flight and set again on failure or when the result effect starts.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class HireCell : MonoBehaviour
{
	/// <summary>
	/// remainPersuadeCount fills {0} of the RecruitNormalButtonValue text and this fills {1}. For
	/// example, one attempt left reads with 1 and 2.
	/// </summary>
	public static int DEFAULT_PERSUADE_CHANCE = 2;

	public SimpleUnitInfoUI m_dragonInfoUI;

	public UISprite m_elementOnSprite;
	public UISprite m_platformSprite;
	public dhUIButton m_normalButton;
	public dhUIButton m_specialButton;
	public GameObject m_menuObject;

	public SkeletonAnimation m_readyEffectSpine;
	public SkeletonAnimation m_resultEffectSpine;
	public SkeletonAnimation m_stampEffectSpine;

	public DragonGradeUI m_dragonGradeUI;
	public ParticleSystems m_particleSystems;
	public ParticleSystem m_refreshParticle;

	public HirePopup m_hirePopup;

	public UILabel m_normalValueLabel;
	public UIPanel m_textPanel;

	public GameObject m_saleObject;

	private Hire m_data = null;
	private UnitData m_unitData = null;

	/// <summary>
	/// Stacks the parts above the base depth: info UI +1, ready +2, result +3, stamp +4, text panel
	/// +5, particles +6. With depth 10 the particles sort at 16, above everything else.
	/// </summary>
	public void SetDepth(int depth)
	{
		if (m_dragonInfoUI)
		{
			m_dragonInfoUI.SetDepth(depth + 1);
		}

		Util.SetSpineDepth(m_readyEffectSpine, depth + 2);
		Util.SetSpineDepth(m_resultEffectSpine, depth + 3);
		Util.SetSpineDepth(m_stampEffectSpine, depth + 4);

		if (m_particleSystems)
		{
			m_particleSystems.SetOrder(depth + 6);
		}

		if (m_textPanel)
		{
			m_textPanel.sortingOrder = depth + 5;
		}
	}

	/// <summary>
	/// Passing null clears m_data, so Refresh then changes nothing.
	/// </summary>
	public void Set(Hire hire)
	{
		m_data = hire;

		if(hire != null)
		{
			// If the table has no entry, the element sprite and info UI keep their earlier
			// content.
			UnitData unitData = DragonTable.GetData(hire.dragonId);
			m_unitData = unitData;

			if (unitData != null)
			{
				if (m_elementOnSprite)
					m_elementOnSprite.spriteName = string.Format("attribute_{0}_on", unitData.Elemental.ToString().ToLower());

				if(m_dragonInfoUI)
					m_dragonInfoUI.Set(unitData, hire.reinforcement);
			}

			// Passes false so that binding a record that already succeeded shows the stamp
			// silently. Only a live result plays the stamp sound.
			UdpateStampEffect(false);

			if(m_saleObject)
				m_saleObject.SetActive(0 < hire.sale);
		}

		Refresh();
	}

	public void ShowRefreshParticle()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_extinct", false);

		if (m_refreshParticle)
		{
			m_refreshParticle.gameObject.SetActive(true);
			m_refreshParticle.Play();
		}
	}

	/// <summary>
	/// Redraws only from the stored records and contacts no server, so the Hire record must already
	/// hold the current values.
	/// </summary>
	public void Refresh()
	{
		if(m_data != null)
		{
			// 일반버튼
			if(m_normalButton)
            {
				m_normalButton.EnabledColor = false;
				m_normalButton.SetValue(string.Format(LangPack.Get("RecruitNormalButtonValue"), m_data.remainPersuadeCount, DEFAULT_PERSUADE_CHANCE));
				// With remainPersuadeCount 0 the normal button is disabled.
				m_normalButton.Enabled = 0 < m_data.remainPersuadeCount;
            }

            if (m_normalValueLabel)
            {
                m_normalValueLabel.text = string.Format(LangPack.Get("RecruitNormalButtonValue"), m_data.remainPersuadeCount, DEFAULT_PERSUADE_CHANCE);
            }

            //특별버튼
            if (m_specialButton)
            {
				m_specialButton.EnabledColor = true;
				m_specialButton.Enabled = true;
				m_specialButton.SetValue(m_data.price.ToString());
				// The special button stays clickable even when cash is short; only its value is
				// marked as unaffordable. onClickSpecial checks cash again when the player
				// confirms.
				m_specialButton.ValueEnabled = m_data.price <= Wealth.Instance.Cash;
            }

			if(m_menuObject)
				m_menuObject.SetActive(m_data.success == false);

			if(m_unitData != null && m_platformSprite)
            {
                m_platformSprite.spriteName = string.Format("recruit_platform_{0}", m_unitData.grade);
            }

			if(m_dragonGradeUI)
                m_dragonGradeUI.Show(m_unitData);
		}
	}

    /// <summary>
    /// v = true unlocks the buttons: normal follows the remaining attempts, and special is enabled
    /// with its value state set by cash. v = false disables both buttons and sets ValueEnabled to
    /// true, so the price is not shown as unaffordable while locked.
    /// </summary>
    public void SetLock(bool v)
    {
        if (m_data != null)
        {
            //일반버튼
			if(m_normalButton)
            {
				m_normalButton.Enabled = v ? 0 < m_data.remainPersuadeCount : v;
            }

			//특별버튼
			if(m_specialButton)
			{
				m_specialButton.Enabled = v;
				m_specialButton.ValueEnabled = !v || v && m_data.price <= Wealth.Instance.Cash;
			}
        }
    }

	/// <summary>
	/// The result effect is started by a Spine event inside the ready animation, not by its
	/// completion, so its timing follows where that event sits in the animation.
	/// </summary>
	public void ShowReadyEffect(bool success)
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_ready", false);

		if (m_readyEffectSpine)
		{
			m_readyEffectSpine.gameObject.SetActive(true);
			m_readyEffectSpine.Initialize(true);
			m_readyEffectSpine.state.SetAnimation(0, "animation", false);
			m_readyEffectSpine.state.Event += delegate(TrackEntry trackEntry, Spine.Event e)
			{
				ShowResultEffect(success);
			};
		}
	}

    public void ShowResultEffect(bool success)
    {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, success ? "recruit_success" : "recruit_fail", false);
		
		// Sets the busy flag again, which hire or onClickSpecial cleared before posting, so
		// further clicks go through.
		m_hirePopup.Enabled = true;

		UdpateStampEffect(success);
		Refresh();

        if (m_resultEffectSpine)
        {
            m_resultEffectSpine.gameObject.SetActive(true);
			// The skin is set before Initialize(true), so the rebuilt skeleton uses the success or
			// fail skin.
			m_resultEffectSpine.initialSkinName = success ? "success" : "fail";
            m_resultEffectSpine.Initialize(true);
            m_resultEffectSpine.state.SetAnimation(0, "animation", false);
			m_resultEffectSpine.state.Complete += delegate(TrackEntry trackEntry)
			{
			};
        }
    }

    public void UdpateStampEffect(bool isPlaySound)
    {
        if (m_stampEffectSpine)
        {
			// The stamp is visible exactly when m_data.success is true. m_data must be set before
			// this is called.
			m_stampEffectSpine.gameObject.SetActive(m_data.success);

			if (m_data.success)
			{
				if (isPlaySound)
				{
					SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "stamp", false);
				}

				m_stampEffectSpine.Initialize(true);
				m_stampEffectSpine.state.SetAnimation(0, "animation", false);
			}
		}
    }

	/// <summary>
	/// ad tells the server whether an advertisement was watched. The popup is disabled first, so no
	/// second request starts until the response arrives.
	/// </summary>
	void hire(bool ad)
	{
		if(Config.isServer && m_data != null)
		{
			m_hirePopup.Enabled = false;

            DDWWW.Instance.Post(
				Config.URL_HIRE_PERSUADE,
				new System.Collections.Generic.Dictionary<string, object>()
				{
					{"hireInfoId", m_data.id},
                    {"viewAd", ad},
                },
				(httpStatus, data) =>
				{
					if (data.GetInt("success") == 1)
					{
						JSONObject result = data.GetJSONObject("result");
						// The effects play only when the result carries hireSuccess.
						if(result != null && result.Get("hireSuccess") != null)
						{
							bool success = result.GetBoolean("hireSuccess");

                            if (m_normalValueLabel)
                            {
                                m_normalValueLabel.text = string.Format(LangPack.Get("RecruitNormalButtonValue"), m_data.remainPersuadeCount, DEFAULT_PERSUADE_CHANCE);
                            }

                            ShowReadyEffect(success);
						}
					}
					else
					{
						m_hirePopup.Enabled = true;
					}
				}, true);
		}
	}

    public void onClickNormal()
    {
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
		
        // While a request is running the busy flag is false, so this click does nothing.
        if (m_hirePopup && m_hirePopup.Enabled)
        {
			// The popup offers two routes. Closing it persuades without an ad. Its normal button
			// plays a recruit ad and persuades with viewAd true, but only if the ad reports
			// success.
			HireAdPopupData hireAdPopupData = new HireAdPopupData(
				m_data,
				delegate() // onClickClose
				{
					hire(false);
				},
				delegate() // onClickNormal
				{
					// The indicator covers the ad and is hidden in the ad callback whatever the
					// outcome.
					CommonIndicatorManager.instance.Show();

					AdvertisementManager.instance.ShowAd(AdvertisementData.Type.Recruit, delegate(bool success)
					{
						CommonIndicatorManager.instance.Hide();

						if (success)
						{
							hire(true);
						}
					});
				}
			);

			PopupUI.ShowPopup(PopupType.HireAdPopup, hireAdPopupData, null, null);
        }
    }

	public void onClickSpecial()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
		
		// Unit data is required because the confirm text inserts the dragon's name.
		if (Config.isServer && null != m_data && null != m_hirePopup && m_hirePopup.Enabled && null != m_unitData)
		{
			PopupUI diaConfirmPopup = null;

			CommonDiamondConfirmPopupData dialogue = new CommonDiamondConfirmPopupData(
				PriceType.diamond,
				string.Format(LangPack.Get("RecruitSpecialConfirmDesc"), m_unitData.name),
				LangPack.Get("Recruit"),
				m_data.price,
				string.Empty);

			diaConfirmPopup = PopupUI.ShowPopup(PopupType.CommonDiamondConfirmPopup, dialogue, delegate() {
				// Cash is checked again at confirm time. If it is short, a notice offers the
				// diamond tab of the shop, and the callback passed to the shop refreshes the hire
				// popup.
				if (m_data.price > Wealth.Instance.Cash)
				{
					SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);

					CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackDiaDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
					PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, delegate()
					{
						ShopPopupData shopPopupData = new ShopPopupData(ShopPopup.ShopTabMenu.Dia);
						DDUser.ShowShopPopup(shopPopupData, null, delegate()
						{
							if (m_hirePopup)
							{
								m_hirePopup.Refresh();
							}
						});
					}, null);
				}
				else
				{
					// diaConfirmPopup already holds ShowPopup's return value when the player
					// confirms, so the confirm popup is hidden before posting.
					if (diaConfirmPopup)
					{
						diaConfirmPopup.HideUI();
					}

					m_hirePopup.Enabled = false;

					DDWWW.Instance.Post(
						Config.URL_HIRE_BUY,
						new System.Collections.Generic.Dictionary<string, object>()
						{
							{"hireInfoId", m_data.id},
						},
						(httpStatus, data) =>
						{
							if (data.GetInt("success") == 1)
							{
								JSONObject result = data.GetJSONObject("result");
                                
                                if (m_normalValueLabel)
                                {
                                    m_normalValueLabel.text = string.Format(LangPack.Get("RecruitNormalButtonValue"), m_data.remainPersuadeCount, DEFAULT_PERSUADE_CHANCE);
                                }

                                // A successful buy always plays the ready and result sequence as a
                                // success.
                                ShowReadyEffect(true);
							}
							else
							{
								m_hirePopup.Enabled = true;
							}
						}, true);
				}
			}, null);
		}
	}
}
