using UnityEngine;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class SettingPopup : PopupUI 
{
	public SwitchButton m_bgmButton ;
	public SwitchButton m_effectButton ;
    public SwitchButton m_autoOffButton;
    public SwitchButton m_pushbutton;
    public SwitchButton m_sleepButton;

    public dhToggleButtonsB m_langButtons;

    public UILabel m_versionLabel;

    public static string SAVE_SLEEP_TIMEOUT_KEY = "SaveSleepTimeoutKey";

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		SetDelegate() ;

		if (m_langButtons) {
            m_langButtons.SetSelectIndex((int)LangPack.langCode);
            m_langButtons.OnChange = i => {
                LangPack.ChangeLangType((LangPack.LangType)i);
                SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_SETUP, new System.Collections.Generic.Dictionary<string, object> { { "lang", ((LangPack.LangCode)i).ToString() } }, null);
            };
        }
        if ( m_bgmButton )
		{
			m_bgmButton.Set( PlayerPrefsManager.IsOnMusic() ) ;	
		}

		if( m_effectButton )
		{
			m_effectButton.Set( PlayerPrefsManager.IsOnSFX() ) ;	
		}

	    if (m_autoOffButton)
	    {
	        m_autoOffButton.Set(Screen.sleepTimeout == SleepTimeout.NeverSleep);
	    }
	    
	    if ( m_pushbutton )
	    {
	        m_pushbutton.Set( PlayerPrefsManager.IsOnServerPush() );	
        }

        if (m_sleepButton)
        {
            m_sleepButton.Set(DDUser.IsSleepMode);
        }

        if (m_versionLabel)
        {
            m_versionLabel.text = string.Format("VER.{0}", "1.0.0");
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy() ;

		DestroyDelegate() ;
	}

	protected void SetDelegate()
	{
		if ( m_bgmButton )
		{
			m_bgmButton.OnChange += DelegateOnChangeBGM;	
		}

		if( m_effectButton )
		{
			m_effectButton.OnChange += DelegateOnChangeEffectSound;	
		}

		if ( m_autoOffButton )
		{
			m_autoOffButton.OnChange += DelegateOnChangeAutoOff ;
		}

	    if ( m_pushbutton )
	    {
	        m_pushbutton.OnChange += M_pushbutton_OnChange;	
	    }
	    
	    if (m_sleepButton)
	    {
	        m_sleepButton.OnChange += M_sleepButton_OnChange;
	    }
	}

	protected void DestroyDelegate()
	{
		if ( m_bgmButton )
		{
			m_bgmButton.OnChange -= DelegateOnChangeBGM;	
		}

		if( m_effectButton )
		{
			m_effectButton.OnChange -= DelegateOnChangeEffectSound;	
		}

		if ( m_autoOffButton )
		{
			m_autoOffButton.OnChange -= DelegateOnChangeAutoOff ;
		}

	    if ( m_pushbutton )
	    {
	        m_pushbutton.OnChange -= M_pushbutton_OnChange;	
	    }
	    
	    if (m_sleepButton)
	    {
	        m_sleepButton.OnChange -= M_sleepButton_OnChange;
	    }
    }

	#region Delegate

	// Use: 사운드 on. off 처리
	private void DelegateOnChangeBGM(bool b)
	{
		if( PlayerPrefsManager.IsOnMusic() != b )
		{
			PlayerPrefsManager.SetMusicOn( b ) ;

			SoundManager.instance.RefreshStatus() ;

			if( PlayerPrefsManager.IsOnMusic() == false )
			{
				SoundManager.instance.StopBgm();  
			}
			else
			{
				SoundManager.instance.PlayBgm( SoundManager.SoundType.bgm, StageTable.GetData( DDUser.Instance.CurrentStageID ).BGM, 1.0f );
			}


		}
	}

    // Use: 이펙트 on. off 처리
    private void DelegateOnChangeEffectSound(bool b)
	{
		if( PlayerPrefsManager.IsOnSFX() != b )
		{
			PlayerPrefsManager.SetSFXOn( b ) ;	
			SoundManager.instance.RefreshStatus();
		}
	}

    // Use: 자동꺼짐 사용 시 설정
    private void DelegateOnChangeAutoOff(bool b)
	{
		Screen.sleepTimeout = ( b ) ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting; 

		PlayerPrefs.SetInt(SAVE_SLEEP_TIMEOUT_KEY, b ? 1 : 0); 
	}

    // Use: 서버 푸시 사용 시 설정
    private void M_pushbutton_OnChange(bool obj)
    {
        if ( PlayerPrefsManager.IsOnServerPush() != obj )
        {
            PlayerPrefsManager.SetServerPush(obj);	
            SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_SETUP, new System.Collections.Generic.Dictionary<string, object> { { "push", obj } }, null);
        }
    }

    // Use: 절전모드 사용 시 설정
    private void M_sleepButton_OnChange(bool obj)
    {
        if ( DDUser.IsSleepMode != obj )
        {
            DDUser.IsSleepMode = obj;
        }
    }

    #endregion

    private bool isShowingPopup = false;

    /// <summary>
    /// 사용자 Nickname 설정
    /// </summary>
    public void onClickAccount()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

 
        if (isShowingPopup)
        {
            return;
        }

        isShowingPopup = true;

        DDUser.Instance.ShowPlayerInfoPopup(() =>
        {
            isShowingPopup = false;
        });
    }

    /// <summary>
    /// 공지사항
    /// </summary>
    public void onClickNotice()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        Debug.Log("onClickNotice");
    }

    /// <summary>
    /// 커뮤니티
    /// </summary>
    public void onClickCommunity()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        Debug.Log("onClickCommunity");
    }

    /// <summary>
    /// 업적
    /// </summary>
    public void onClickAchievement()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        Debug.Log("onClickAchievement");
    }

    /// <summary>
    /// 도움말
    /// </summary>
    public void onClickHelp()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        Debug.Log("onClickHelp");
    }

    /// <summary>
    /// 문의하기
    /// </summary>
    public void onClickContact()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        Debug.Log("onClickContact");
    }

    /// <summary>
    /// 로그아웃
    /// </summary>
    public void onClickLogout()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        
        CommonConfirmPopupData data = new CommonConfirmPopupData(
                                   LangPack.Get("Notice"), LangPack.Get("LogoutDesc"),
                                   LangPack.Get("Confirm"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
        
        PopupUI popup = PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, () =>
        {
            DDUser.Logout();
        }, null);

        popup.isAndroidBackButtonClose = false;
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public void onClickReset()
    {
        CommonConfirmPopupData confirmData = new CommonConfirmPopupData(
            LangPack.Get("Notice"), "초기화 하시겠습니까?",
            LangPack.Get("Confirm"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
        
        PopupUI popup = PopupUI.ShowPopup(PopupType.CommonConfirmPopup, confirmData, () =>
        {
            SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_RESET, null, (httpStatus, data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    DDUser.Logout();                   
                }            
            }, true);

        }, null);

        popup.isAndroidBackButtonClose = false;
    }
}
