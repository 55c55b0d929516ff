/*
 * Persistent UI manager singleton. Awake keeps a single instance and runs Init once. Init
 * letterboxes the UI camera, sets the UIRoot's manual height and records the viewport fractions.
 * The Escape key walks back through popups or offers to quit. Pausing or resuming the app ends or
 * restarts the plugin session and the web socket connection.
 */
using UnityEngine;

public class UIManager : UI_Singleton<UIManager> {
    public bool isIngame;
	public UIRoot uiRoot;
	public Camera uiCamera;
	public float ManualHeight ;
	public float ManualWidth;

    public bool isScissorRect = true;

    public bool isDontDestory;
    bool isInit;
    bool isAwaked;
    
    void Awake()
    {
        isAwaked = true;
        // Instance finds or creates the singleton. When that result is another object, this
        // duplicate destroys itself and never runs Init.
        if (Instance != this)
        {
            GameObject.DestroyObject(gameObject);
        }
        else
           Init();
    }

    private void Start()
    {
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
    }


    public void Init()
    {
        // isAwaked blocks any Init call made before Awake, and isInit turns later calls into
        // no-ops.
        if (isInit == false && isAwaked == true)
        {
            IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
            isInit = true;
            float x = 0;
            float y = 0;
            float w = 1;
            float h = 1;

            // Same letterbox math as the splash screen: the axis narrower than the design keeps
            // full size, and the other axis is rounded to thousandths and centred.
            if (((float)Screen.width / (float)Screen.height) < (float)ManualWidth / (float)ManualHeight)
            {
                h = Mathf.RoundToInt(((float)Screen.width * (float)(ManualHeight / ManualWidth) / Screen.height) * 1000);
                h /= 1000;
                y = (1 - h) / 2.0f;
            }
            else
            {
                w = Mathf.RoundToInt(((float)Screen.height * (float)(ManualWidth / ManualHeight) / Screen.width) * 1000);
                w /= 1000;
                x = (1 - w) / 2.0f;
            }

            if (isScissorRect)
            {
                Util.SetScissorRect(uiCamera, new Rect(x, y, w, h));
            }

            
            // The manual height is raised when the screen is narrower than the design. With 1136
            // by 640 on a 1024 by 768 screen, the width at a height of 640 is about 853, so the
            // result is about 640 * 1136 / 853 = 852. On a wider screen it stays 640.
            uiRoot.manualHeight = Mathf.FloorToInt(Mathf.Max(ManualHeight, ManualHeight * (ManualWidth / ((float)Screen.width * ((float)ManualHeight / (float)Screen.height)))));
            if (isDontDestory == true)
                GameObject.DontDestroyOnLoad(this.gameObject);
            WidthScreenRate = w;
            HeightScreenRate = h;
        }
    }

    public Transform uiParent { get { return uiCamera.transform; } }
    public float WidthScreenRate {get; protected set;}
    public float HeightScreenRate {get; protected set;}

    void OnApplicationQuit()
    {
    }


    /// <summary>
    /// Because this override has an empty body, the base cleanup (clearing the instance, unloading
    /// assets and forcing a collection) does not run for this class.
    /// </summary>
    protected override void OnDestroy()
    {
    }


    void LateUpdate()
    {
		// On Android the back button arrives as KeyCode.Escape.
		if( Input.GetKeyDown(KeyCode.Escape) )
        {
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect , SoundManager.effectSoundName.btn_main.ToString() , false);
            
            GoBackState();
        }
    }


	public void GoBackState()
	{
        // Back is ignored while a tutorial is running and while the top popup is one of the listed
        // kinds. Any other top popup closes only if it allows the back button. With no popup open,
        // a quit popup is shown whose action disconnects the socket and quits.
        if(TutorialManager.Instance.CurrentTutorialID > 0)
        {
            return;
        }

        if(PopupUI.popupStack.Count > 0)
        {
         
            if (PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.TutorialTouchGuidePopup)
            {
                return;
            }
            else if(PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.NicknamePopup
               || PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.LoadingIndicatorPopup
                || PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.CommonIndicatorPopup
               || PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.ColosseumMenuPopup )
            {
                return;
                 
            }
            if(PopupUI.popupStack[PopupUI.popupStack.Count - 1].isAndroidBackButtonClose)
            {
                PopupUI.HidePopup();
            }


        }
        else 
        {
            PopupUI.ShowPopup( PopupType.QuitPopup
                               , null
                              , () =>
                                   {
                                          DDWebSocket.Instance.Disconnect();
                                          Application.Quit();
                                   }
                             , null);
        }
	}

	void OnApplicationPause(bool paused) 
	{
		if(paused) 
		{
			//어플을 나갈때
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
            DDWebSocket.Instance.Disconnect();
		}
		else
		{
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
            // On resume, nothing more happens while a request is loading. If posts are queued, the
            // reconnect popup is shown. Otherwise a session check runs, and on success a socket
            // that is no longer alive reconnects and then logs in.
            if (SA.Common.Pattern.Singleton<DDWWW>.Instance.isLoading == false)
            {
                if (SA.Common.Pattern.Singleton<DDWWW>.Instance.PostQueueCount > 0)
                {
                    DDUser.ShowReconnectPopup();
                }
                else
                {
                    SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_CHECK_SESSION, null, (httpStatus, data) =>
                    {
                        if( data.GetInt("success") == 1 ) {
                            // connected
                            if (UI_Singleton<DDWebSocket>.Instance.socket != null && UI_Singleton<DDWebSocket>.Instance.socket.IsAlive == false) 
                            {
                                UI_Singleton<DDWebSocket>.Instance.Connect(success =>
                                {
                                    if (success) 
                                    {
                                        UI_Singleton<DDWebSocket>.Instance.Login(message =>
                                        {
                                        });
                                    }
                                });
                            }
                        }
                    }, true);
                }
            }
        }
    }
}
