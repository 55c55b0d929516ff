/*
 * Runs the title screen. On start it loads the dragon and stage tables, sets up purchase, ad,
 * ranking and socket services, and shows the title stage. It then shows either a tap-to-login area
 * for a saved account or the platform login buttons. A login attempt closes the validLogin gate,
 * sets up push, then calls DDUser.Login with _loginDelegate. On success that delegate downloads
 * static tables and settings, may ask for a nickname, then logs in over the web socket. It then
 * loads the player's server data and switches to the game two seconds later.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Lorneren;
using WebSocketSharp;


public class TitleUI : RHMonoBehaviour 
{
    /// <summary>
    /// PlayerPrefs key marking that the default language, taken once from the device language, has
    /// already been chosen and sent to the server.
    /// </summary>
    public static string DEFAULT_SEARCH_SYSTEM_LANG = "DefaultSearchSystemLang";

	/// <summary>
	/// Tweens that Hide plays forward to slide the title elements away.
	/// </summary>
	public TweenPosition[] m_tweenPositions;
    public TweenPosition m_topTweenPosition;
    public TweenPosition m_bottomTweenPosition;
	/// <summary>
	/// Title materials whose "_Height" value Start sets from the screen height.
	/// </summary>
	public Material[] m_materials;
    public GameObject m_googleLoginObject;
    public GameObject m_appleLoginObject;
    public GameObject m_loginMenuObject;
    public GameObject m_touchObject;
    public GameObject m_guestLoginObject;
    public UILabel m_versionLabel;
    public GameObject m_recommendationObject;

	/// <summary>
	/// Saved platform ID and user type, read in Start when a saved login exists; onClick passes
	/// them to DDUser.Login.
	/// </summary>
	private string m_loginPlatformID = string.Empty;
	private userType m_loginUserType = userType.None;
    /// <summary>
    /// True when PlayerPrefs holds a saved platform ID. Then a tap on the touch object logs in,
    /// instead of the login menu being shown.
    /// </summary>
    private bool m_isSaveLoginInfo = false;
	/// <summary>
	/// Gate for all login entry points. It is set false as an attempt starts, and set true again
	/// only when an attempt fails or, in Start, once the title is ready for input.
	/// </summary>
	private bool validLogin = false;

	/// <summary>
	/// Loading indicator shared by every login path. Each path creates it only when none is held
	/// yet; GoGame or a failure branch hides it.
	/// </summary>
	private PopupUI m_loadingPopup = null;

    private Action<bool, string> m_finishedCallback;

    #region Mono

	private void Start()
	{
		DDUser.IsSleepMode = DDUser.IsSleepMode;

		// Units count as not loaded until _loadServerData sets this true after the server data
		// arrives.
		Unit.IsFinishedLoading = false;

		Debug.logger.logEnabled = false;

		// Dragon 초기 Data 로드(거의 수정될 일이 없는 data이므로 이 시점에서 불러옵니다.)
		DragonTable dragonData = new DragonTable();
		// Prefers a Dragon file downloaded earlier into the temporary cache. Any exception while
		// reading it falls back to loadDatas, as does a missing file.
		if (File.Exists(Application.temporaryCachePath + "/Assets/Dragon"))
		{
			try
			{
				dragonData.LoadFile("Dragon");
			}
			catch
			{
				dragonData.loadDatas();
			}
		}
		else
		{
			dragonData.loadDatas();
		}

		// Stage 초기 Data 로드(다운로드를 시도하지만 없다는 가정하에 Asset에 있는 파일을 읽습니다.)
		StageTable stageData = new StageTable();
		// Same cache-first, fallback-second order as the dragon table.
		if (File.Exists(Application.temporaryCachePath + "/Assets/Stage"))
		{
			try
			{
				stageData.LoadFile("Stage");
			}
			catch
			{
				stageData.loadDatas();
			}
		}
		else
		{
			stageData.loadDatas();
		}

        if(Config.store == Config.Store.oneStore)
        {
            OneStoreIapManger.Instance.Init();
        }
        else
        {
            // Google이나 Apple은 Inapp Purchase(IAP) 기능
            BillingManager.init();
        }

        AdvertisementManager.instance.init();
        RankingManager.Instance.Init(); // PlayGame Service

        if (m_googleLoginObject)
        {
            m_googleLoginObject.SetActive(Application.platform == RuntimePlatform.Android);
        }
        if (m_appleLoginObject)
        {
            m_appleLoginObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
        }
        if (m_guestLoginObject)
        {
            m_guestLoginObject.SetActive(false);
        }
        
        // On iOS with a server configured, the server decides the guest button's visibility and
        // the server environment. Login input stays disabled until a response with success 1
        // arrives.
        if (Config.isServer && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            DDWWW www = Singleton<DDWWW>.Instance;
            string url = Config.URL_CHECK_GUEST_LOGIN;
            Dictionary<string, object> form = new Dictionary<string, object>();
            form.Add("version",Config.CURRENT_IOS_GUEST_VERSION);
            www.Post(url, form, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                // If the result has no "enabled" field, neither base URL changes and the socket is
                // not initialized here, but login input is still enabled.
                if (data.GetInt("success") == 1)
                {
                    JSONObject result = data.GetJSONObject("result");
                    if (result.Get("enabled") != null)
                    {
                        bool enabled = result.GetBoolean("enabled");
                        if(m_guestLoginObject)
                        {
                            m_guestLoginObject.SetActive(enabled);
                        }

                        if(enabled)
                        {
                            Config.BASE_URL = Config.SERVER_TEST_URL;
                            Config.BASE_WEBSOCKET_URL = Config.SERVER_TEST_WEBSOCKET_URL;
                        }
                        else
                        {
                            Config.BASE_URL = Config.SERVER_REAL_URL;
                            Config.BASE_WEBSOCKET_URL = Config.SERVER_REAL_WEBSOCKET_URL;
                        }

                        UI_Singleton<DDWebSocket>.Instance.Init();   
                    }
                    setValidLogin(true);
                }
                // Hides the common indicator whether or not the request succeeded.
                CommonIndicatorManager.instance.HideCompulsion();
            }, true);
        }
        else
        {
            // On other platforms, login is enabled at once and the socket starts with the existing
            // base URLs.
            setValidLogin(true);
            UI_Singleton<DDWebSocket>.Instance.Init();
        }

		// 배틀 스테이지 초기로딩(배경효과X)
        StageData startStageData = StageTable.GetData(DDUser.Instance.LoadLocalStageID());
        // 만약 저장했던 스테이지의 데이터가 없다면 리스트에서 스테이지의 첫번째를 검색하여 출력합니다.
        if (startStageData == null && 0 < StageTable.Datas.Count)
            startStageData = StageTable.Datas[0];

        // If the saved stage ID is unknown and the stage table is empty, no title stage is shown
        // and no disposition data is loaded.
        if (startStageData != null) {
            BattleStage.Instance.ShowTitle(startStageData);
            DDUser.Instance.LoadLocalDispositionDragonData();
        }

		SoundManager.instance.StopBgm();
		SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "intro", 1.0f);

		// 타이틀 이미지를 밑으로 자연스럽게 스크롤 링하기 위해 텍스쳐의 실제 높이를 전달합니다.
		float height = 2.0f * Camera.main.orthographicSize;
		for (int i = 0; i < m_materials.Length; ++i)
		{
			// The value scales with the screen height by a fixed factor. For example, a 1920-pixel
			// screen gives (int)(1920 * 0.5052817) = 970.
			m_materials[i].SetInt("_Height", (int)(Screen.height * 0.5052817f) );
		}

        // LOGO
        if(m_bottomTweenPosition)
        {
            // Puts the logo at the bottom edge of the UI root, half the manual height below center
            // (y = -640 for a height of 1280). That point also becomes the tween's start, so
            // playing it forward moves from there.
            Vector3 v3 = m_bottomTweenPosition.cachedTransform.localPosition;
            v3.y = UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * -0.5f;
            m_bottomTweenPosition.cachedTransform.localPosition = v3;
            m_bottomTweenPosition.from = v3;
        }
        // Google Play Login
        if(m_topTweenPosition)
        {
            // Same placement for the top element, at plus half the manual height.
            Vector3 position = m_topTweenPosition.cachedTransform.localPosition;
            position.y = UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f;
            m_topTweenPosition.cachedTransform.localPosition = position;
            m_topTweenPosition.from = position;
        }

        // A saved platform ID switches the screen to tap-to-login; the saved type string is parsed
        // back into userType.
        if(PlayerPrefs.HasKey(DDUser.SAVE_PLATFORMID_KEY))
        {
            m_loginPlatformID = PlayerPrefs.GetString(DDUser.SAVE_PLATFORMID_KEY);
			m_loginUserType = (userType)Util.Parse<userType>(PlayerPrefs.GetString(DDUser.SAVE_PLATFORMTYPE_KEY));
            m_isSaveLoginInfo = true;
        }
        
        if(m_loginMenuObject)
        {
            m_loginMenuObject.SetActive(!m_isSaveLoginInfo);
        }
        if (m_touchObject)
        {
            m_touchObject.SetActive(m_isSaveLoginInfo);
        }

        {
            // 화면꺼짐 방지 옵션 설정
            Screen.sleepTimeout = PlayerPrefs.GetInt(SettingPopup.SAVE_SLEEP_TIMEOUT_KEY, 1) == 1 ? 
                SleepTimeout.NeverSleep : 
                SleepTimeout.SystemSetting;
        }
        
        if(m_versionLabel)
        {
            m_versionLabel.text = string.Format("VER.{0}", Config.CURRENT_GAME_VERSION);
        }

        // Marks the web layer as loading for the whole title flow; GoGame clears it once the game
        // starts.
        Singleton<DDWWW>.Instance.isLoading = true;
	}
	#endregion

    /// <summary>
    /// Posts the bytes to url through the GetText coroutine, so this component must be active for
    /// the request to run.
    /// </summary>
    public void Send(string url, byte[] data, Action<bool, string> finishedCallback)
    {
        StartCoroutine(GetText(url, data, finishedCallback));
    }

    /// <summary>
    /// Polls the request once per frame until it completes. It then reports (false, null) on an
    /// error, or (true, response text) otherwise; a null callback is skipped.
    /// </summary>
    private IEnumerator GetText(string url, byte[] data, Action<bool, string> callback)
    {
        WWW web = new WWW(url, data);
        
        do
        {
            yield return null;
        } while(web.isDone == false);
             
        if(web.error != null)
        {
            Debug.LogError("web.error="+web.error);
            if(callback != null)
            {
                callback(false, null);
            }
        }
        else
        {
            if(callback != null)
            {
                callback(true, web.text);
            }
        }
    }

	/// <summary>
	/// Starts every slide-out tween. The object itself is deactivated only by
	/// onFinishedTweenPosition.
	/// </summary>
	public void Hide()
	{
		for (int i = 0; i < m_tweenPositions.Length; ++i)
		{
			m_tweenPositions[i].PlayForward();
		}
	}

    public void onFinishedTweenPosition()
    {
        cacheGameObject.SetActive(false);
    }

    #region Login

    /// <summary>
    /// Besides setting the flag, refreshes the touch object so the tap area follows
    /// m_isSaveLoginInfo.
    /// </summary>
    private void setValidLogin(bool b)
    {
        validLogin = b;

        if (m_touchObject)
        {
            m_touchObject.SetActive(m_isSaveLoginInfo);
        }
    }

    /// <summary>
    /// Tap-to-login with the saved account; ignored when nothing is saved or another attempt is
    /// running. Push setup runs first, and server login starts from its callback whatever the push
    /// result.
    /// </summary>
    public void onClick()
    {
        if(m_isSaveLoginInfo && validLogin == true)
        {
            setValidLogin(false);

            if (m_loadingPopup == false)
                m_loadingPopup = PopupUI.ShowPopup(PopupType.LoadingIndicatorPopup);
			
            PushManager.init(delegate(bool success) {
				DDUser.Instance.Login(m_loginPlatformID, m_loginUserType, _loginDelegate);
			});
        }
    }

	/// <summary>
	/// Waits for DownLoadManager to fetch the static data, then loads each table from the
	/// downloaded files in a fixed order. This includes the Dragon and Stage tables already loaded
	/// in Start. Finally it posts to the setup API. finishedCallback runs only when that response
	/// has success 1 and a result object; any other response ends the flow here.
	/// </summary>
	private void _loadServerStaticData(Action finishedCallback)
	{
		DownLoadManager.Instance.GetStaticData(delegate 
		{
			Debug.Log("Down Load Static Data");

			// Lang
			LangPack.LoadFile ("langs");
			
			// Spirit
			SpiritTable spiritTable = new SpiritTable();
			spiritTable.LoadFile("Soul");

			SpiritGachaTable spiritGachaTable = new SpiritGachaTable();
			spiritGachaTable.LoadFile("SoulSlotMachine");

			SpiritLevelUpTable spiritLevelUpTable = new SpiritLevelUpTable();
			spiritLevelUpTable.LoadFile("LevelForSoul");
			
			SpiritMaterialTable spiritMaterialTable = new SpiritMaterialTable();
			spiritMaterialTable.LoadFile("CostForSoul");
			
			SpiritEnchantTable spiritEnchantTable = new SpiritEnchantTable();
			spiritEnchantTable.LoadFile("SoulEnchant");
			
			SpiritGrowthTable spiritGrowthTable = new SpiritGrowthTable();
			spiritGrowthTable.LoadFile("SoulGrowth");
            
            DragonBaseStatTable dragonBaseStatTable = new DragonBaseStatTable();
            dragonBaseStatTable.LoadFile("StatForDragon");
            
            // Item
            ItemTable itemTable = new ItemTable();
            itemTable.LoadFile("Item");

			// Action
			EKActionTable actionTable = new EKActionTable();
			// Three files load into the same action table.
			actionTable.LoadFile("BasicAction");
			actionTable.LoadFile("BuffAction");
			actionTable.LoadFile("DeBuffAction");

			// Skill
			EKSkillTable skillTable = new EKSkillTable();
			skillTable.LoadFile("Skill");
			
			// Dragon
			DragonTable dragonTable = new DragonTable();
			dragonTable.LoadFile("Dragon");

			// Monster
			MonsterTable monsterTable = new MonsterTable();
			monsterTable.LoadFile("Monster");
			
			// Stage
			StageTable stageTable = new StageTable();
			stageTable.LoadFile("Stage");

			// Level
			LevelTable levelTable = new LevelTable();
			levelTable.LoadFile("Level");

			// Variable
			DDVariable variableTable = new DDVariable();
			variableTable.LoadFile("Variable");

			// Enchant
			DragonEnchantTable dragonEnchantTable = new DragonEnchantTable();
			dragonEnchantTable.LoadFile("DragonEnchant");

			// Shop
			ShopTable shopTable = new ShopTable();
			shopTable.LoadFile("Shop");

			// Package
			PackageTable packageTable = new PackageTable();
			packageTable.LoadFile("Package");

			// SubPackage
			SubPackageTable subPackageTable = new SubPackageTable();
			subPackageTable.LoadFile("SubPackage");

			// Recipe
			RecipeTable recipeTable = new RecipeTable();
			recipeTable.LoadFile("Recipe");

			// Tutorial
			TutorialTable tutorialTable = new TutorialTable();
			tutorialTable.LoadFile("Tutorial");

			// Pvp Ranking
			RankingRewardTable rankingRewardTable = new RankingRewardTable();
			rankingRewardTable.LoadFile("PvpReward");

			// Team Buff
			TeamBuffTable teamBuffTable = new TeamBuffTable();
			teamBuffTable.LoadFile("TeamBuff");

			// Attend
			AttendanceTable attendanceTable = new AttendanceTable();
			attendanceTable.LoadFile("Attendance");

			// PVP
			TierTable tierTable = new TierTable();
			tierTable.LoadFile("PvpTier");

            EmoticonTable emoticonTable = new EmoticonTable();
            emoticonTable.LoadFile("Emoticon");

			// Advertisement
			AdvertisementTable advertisementTable = new AdvertisementTable();
			advertisementTable.LoadFile("Advertisement");
			DDUser.Instance.initGoldEggAdvertisement();

            // Zimon
            ZimonUpgradeMaterialTable zimonUpgradeMaterialTable = new ZimonUpgradeMaterialTable();
            zimonUpgradeMaterialTable.LoadFile("ZimonUpgradeMaterial");

            ZimonUpgradeTable zimonUpgradeTable = new ZimonUpgradeTable();
            zimonUpgradeTable.LoadFile("ZimonUpgrade");

            // 디폴트언어설정:
            // PlayerPrefs DEFAULT_SEARCH_SYSTEM_LANG 설정되지 않은 경우 1회한정으로 1회 서버와 통신에서 언어설정을 디폴트로 진행한다.
            LangPack.LangType newLang = LangPack.LangType.ENG;
            bool sendNewLanug = false;
            // First run only: maps the device language, e.g. Korean to KOR, any Chinese variant to
            // CHI_T, and French or any other language to ENG. The flag is stored before the
            // request, so later launches post no language even if this request fails.
            if (!PlayerPrefs.HasKey(DEFAULT_SEARCH_SYSTEM_LANG))
            {
                // 단말기의 언어 정보를 조회하여 한국어, 영어, 중국어 이외에는 영어로 디폴트 언어설정
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Korean: newLang = LangPack.LangType.KOR; break;
                    case SystemLanguage.English: newLang = LangPack.LangType.ENG; break;
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                        newLang = LangPack.LangType.CHI_T; break;
                    default:
                        newLang = LangPack.LangType.ENG; break;
                }

                PlayerPrefs.SetInt(DEFAULT_SEARCH_SYSTEM_LANG, 1);
                sendNewLanug = true;
            }

            // setup api 통신으로 설정값을 서버로 부터 조회한다.
            DDWWW www = Singleton<DDWWW>.Instance;
            string url = Config.URL_SETUP;
            Dictionary<string, object> form = null;
            // Without a new language the form stays null, and the setup request carries no
            // language.
            if (sendNewLanug)
            {
                form = new Dictionary<string, object>();
                form.Add("lang", ((LangPack.LangCode)newLang).ToString());      // setup api를 통해 Lang 전달
            }
            www.Post(url, form, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    JSONObject result = data.GetJSONObject("result");
                    if (result != null)
                    {
                        // Stores the server's push setting, then applies the language the server
                        // returns, parsed as a LangCode and cast to LangType.
                        PlayerPrefsManager.SetServerPush(result.GetBoolean("push"));

                        // 서버에서 전달받은 값으로 언어 설정
                        LangPack.ChangeLangType((LangPack.LangType)Util.Parse<LangPack.LangCode>(result.GetString("lang")));

                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }
                }
            }, true);
		});	
	}

	/// <summary>
	/// Asks the web layer for the player's server data; the second delegate only logs progress as a
	/// count out of 10. On completion it shows the current stage and sets up the stage, inventory,
	/// quick slot and game layer UI. It then calls GoGame two seconds later.
	/// </summary>
	private void _loadServerData()
	{
        Singleton<DDWWW>.Instance.LoadServerDatas(delegate() 
        {
			Debug.Log("Load Server Data Finish");
            
            // Replaces the title stage picked in Start with the stage the server reports as
            // current.
            BattleStage.Instance.ShowTitle(StageTable.GetData(DDUser.Instance.CurrentStageID));
            
            UI_Singleton<StageUI>.Instance.Init(DDUser.Instance.CurrentStageID);

			// The stage's BGM replaces the intro music started in Start.
			SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, BattleStage.Instance.stageData.BGM, 1.0f);

			// 인벤토리 ui 정보를 서버로 부터 받지 않습니다. 최조 진입시 UI를 열지 않아 어색하기 때문에 인벤토리는 ui통신을 통해서 인벤토리 내의 필요 정보를 요청하는게 낫겠습니다.
			UI_Singleton<InventoryUI>.Instance.GetData();

            // Set before the quick slot and game layer are initialized.
            Unit.IsFinishedLoading = true;

            UI_Singleton<QuickSlotUI>.Instance.Load();

            UI_Singleton<GameLayer>.Instance.Init();
            UI_Singleton<GameLayer>.Instance.PlayerUI.Init();
            if(UI_Singleton<GameLayer>.Instance.BuffUI) {
                UI_Singleton<GameLayer>.Instance.BuffUI.Init(DDUser.Instance.BuffPool);
            }

            // Invoke finds GoGame by its name as a string, so renaming that method stops the
            // switch to the game.
            Invoke("GoGame", 2);

        }, delegate(int count) 
        {
            Debug.Log(string.Format("{0}/10", count));
        });
	}

    /// <summary>
    /// Last step of login: slides out the title, shows the game layer and starts the battle. It
    /// also clears the loading flag set in Start and hides the loading indicator.
    /// </summary>
    private void GoGame()
    {
        Hide();
        UI_Singleton<GameLayer>.Instance.Show();
        BattleStage.Instance.StartGame();
        
        Singleton<DDWWW>.Instance.isLoading = false;
        if (m_loadingPopup)
        {
            m_loadingPopup.HideUI();
        }
    }

    /// <summary>
    /// Opens the web socket. After a successful connect it sends the socket login, and loads server
    /// data when the reply arrives. A failed connect is only logged.
    /// </summary>
    private void _socketLogin()
    {
        UI_Singleton<DDWebSocket>.Instance.Connect((bool success) =>
        {
            Debug.Log(string.Format("WebSocket Connect {0}", success.ToString()));

            if (success == true)
            {
                // 소켓을 통해 load game data를 위한 login 호출  
                UI_Singleton<DDWebSocket>.Instance.Login ((StompHelper.StompMessage message) => {
                    // static data를 다운로드 하였으므로 게임 사용에 필요한 game data를 다운로드            
                    _loadServerData ();
                });
            }
        });
    }

    /// <summary>
    /// Handles the result of DDUser.Login, but only continues after the static data and setup have
    /// loaded. login 0 means the account needs a nickname: the indicator is hidden and the nickname
    /// popup shown; its callback reopens the indicator and goes on to the socket login. login 1
    /// goes straight to the socket login.
    /// </summary>
    private void _loginDelegate(LoginStatus loginStatus, int login)
    {
        if (loginStatus == LoginStatus.Success)
        {
            // 게임 사용에 필요한 static data를 먼저 다운로드
            _loadServerStaticData(delegate {

				if (login == 0)
				{
                    if (m_loadingPopup)
                    {
                        m_loadingPopup.HideUI();
                    }

					NicknamePopupData data = new NicknamePopupData(delegate{					

                        if (m_loadingPopup == false)
							m_loadingPopup = PopupUI.ShowPopup(PopupType.LoadingIndicatorPopup);

						_socketLogin();
					});
					PopupUI.ShowPopup(PopupType.NicknamePopup,data);
				}
				else if( login == 1)
				{
					_socketLogin();
				}
			});
		}
        else if (loginStatus == LoginStatus.DifferentVersion)
        {
            // A version mismatch hides the indicator and shows a notice whose confirm button opens
            // this platform's store page. validLogin stays false.
            if (m_loadingPopup)
            {
                m_loadingPopup.HideUI();
            }

            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("AlertUpdateDesc"), LangPack.Get("Confirm"), string.Empty, CommonConfirmPopup.Type.Confirm);
			PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData , delegate 
			{
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Application.OpenURL("https://itunes.apple.com/kr/app/%ED%8F%AC%EC%BC%93%EC%9A%A9-%EB%93%9C%EB%9E%98%EA%B3%A4%EB%B9%8C%EB%A6%AC%EC%A7%80-%EB%B0%A9%EC%B9%98%ED%98%95-%EA%B0%95%ED%99%94-rpg/idYOUR_APP_STORE_ID?mt=8http://");
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL(LangPack.Get("UpdateMarketUrlAndroid"));
                }
			});
        }
        else
        {   
            // Any other status hides the indicator and re-enables login input so the user can try
            // again.
            if (m_loadingPopup)
            {
                m_loadingPopup.HideUI();
            }
            setValidLogin(true);
        }        
    }

    /// <summary>
    /// Closes the input gate before sign-in and reopens it if sign-in fails. On success, push setup
    /// runs, then server login with the signed-in ID as a facebook user.
    /// </summary>
    public void onClickFacebookLogin()
    {
        if(!validLogin)
            return;

        setValidLogin(false);
        
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        
        LoginManager.Instance.SignIn(LoginManager.UserInfo.LoginType.FaceBook, delegate(bool success, string error)
        {
            if (success)
            {
                if (m_loadingPopup == false)
                    m_loadingPopup = PopupUI.ShowPopup(PopupType.LoadingIndicatorPopup);

                PushManager.init(delegate(bool pushSuccess) {
                    DDUser.Instance.Login(LoginManager.Instance.Id, userType.facebook, _loginDelegate);
                });
            }
			else
			{
                setValidLogin(true);
			}
        });
    }
    #pragma warning disable 618
    /// <summary>
    /// Same flow as onClickFacebookLogin, using the game service sign-in and userType.google.
    /// </summary>
    public void onClickGoogleLogin()
    {
        if (!validLogin)
            return;

        setValidLogin(false);
        
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        LoginManager.Instance.SignIn(LoginManager.UserInfo.LoginType.GameService, delegate(bool success, string error)
        {
            if (success)
            {
                if (m_loadingPopup == false)
                    m_loadingPopup = PopupUI.ShowPopup(PopupType.LoadingIndicatorPopup);

                PushManager.init(delegate(bool pushSuccess) {
                    DDUser.Instance.Login(LoginManager.Instance.Id, userType.google, _loginDelegate);
                });
            }
			else
			{
                setValidLogin(true);
			}
        });
    }
    #pragma warning restore 618
    /// <summary>
    /// Game Center sign-in. Its callback goes on to push setup and server login with the signed-in
    /// ID as an apple user, using the same indicator and _loginDelegate.
    /// </summary>
    public void onClickAppleLogin()
    {
        if (!validLogin)
            return;

        setValidLogin(false);
        
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        
        LoginManager.Instance.SignIn(LoginManager.UserInfo.LoginType.GameCenter, delegate(bool success, string error)
        {
            if (m_loadingPopup == false)
                m_loadingPopup = PopupUI.ShowPopup(PopupType.LoadingIndicatorPopup);

            PushManager.init(delegate(bool pushSuccess) {
                DDUser.Instance.Login(LoginManager.Instance.Id, userType.apple, _loginDelegate);
            });
        });
    }

    /// <summary>
    /// Guest path: server login uses the device's unique identifier as the platform ID, with
    /// userType.guest.
    /// </summary>
    public void onClickGuestLogin()
    {
        if (!validLogin)
            return;
        
        setValidLogin(false);
        
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        LoginManager.Instance.SignIn(LoginManager.UserInfo.LoginType.Guest, delegate(bool success, string error)
        {
            if (m_loadingPopup == false)
                m_loadingPopup = PopupUI.ShowPopup(PopupType.LoadingIndicatorPopup);

            PushManager.init(delegate(bool pushSuccess) {
                DDUser.Instance.Login(SystemInfo.deviceUniqueIdentifier, userType.guest, _loginDelegate);
            });
        });
    }

    /// <summary>
    /// The click sound and log run before the gate check, so they play even while a login is
    /// running. The link opens only when login input is enabled.
    /// </summary>
    public void onClickRecommendation()
    {        
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        Debug.Log("onClickRecommendation");

        if (!validLogin)
            return;

        Application.OpenURL("https://ref.ad-brix.com/v1/referrallink?ak=YOUR_APP_KEY&ck=YOUR_CAMPAIGN_KEY");
    }
    #endregion
}
