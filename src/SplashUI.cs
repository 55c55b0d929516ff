/*
 * Drives the splash screen before the Lobby scene is loaded. Awake letterboxes the UI camera to
 * the design aspect ratio. Start activates the first logo tween and loads the scene when that
 * tween reports it has finished. LateUpdate also holds a timed step machine, active only while
 * isStart is true, that fades logos and backgrounds, moves through the steps in enum order and
 * loads the scene on End.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SplashUI : MonoBehaviour
{
    /// <summary>
    /// SetNextStep adds one to the current value, so declaration order is the playback order: None,
    /// Logo_1_ShowAndHide, Logo_2_ShowAndHide, Logo_Show, Delay, End.
    /// </summary>
    public enum animationStep {
        None,
        Logo_1_ShowAndHide,
		Logo_2_ShowAndHide,
        Logo_Show,
        Delay,
        End,
    }
    public UIRoot uiRoot;
    public Camera uiCamera;
    public Animation splashAnimation;

    bool isStart;
	public float ManualHeight = 640.0f;
	public float ManualWidth = 1136;
	float animationEndTIme = 0.5f;
	public UITexture logo_1;
	public UITexture logo_2;

	public UITexture bg_1;
	public UITexture bg_2;

	public UITexture m_googleLogo;
	public UITexture m_lornerenLogo;


    public TweenAlpha m_logo1;

    public TweenAlpha m_logo2;

    float animationTImer;

	UITexture logo;

	void Awake () {
		float x = 0;
		float y = 0;
		float w = 1;
		float h = 1;

		// This keeps the design aspect inside the screen. With a 1136 by 640 design on a 1024 by
		// 768 screen, the screen is narrower, so h rounds to 0.751 and y = 0.1245, leaving bands
		// above and below.
		if(((float)Screen.width / (float)Screen.height) < (float)ManualWidth / (float)ManualHeight)
		{
			h =  Mathf.RoundToInt(((float)Screen.width * (float)(ManualHeight / ManualWidth) / Screen.height) * 1000);
			h /= 1000;
			y = (1 - h) / 2.0f;
		}
		else
		{
			w = Mathf.RoundToInt(((float)Screen.height * (float)(ManualWidth / ManualHeight) / Screen.width) * 1000);
			w /= 1000;
			x = (1-w) / 2.0f;
		}
		uiCamera.rect = new Rect(x, y, w, h);
	}

	// Use this for initialization
	public void Start () {
        PlayLogoAnimation();

	}

    void PlayLogoAnimation()
    {
        if (m_logo1)
        {
            m_logo1.AddOnFinished(() =>
            {
                GoToLobby();
            });
            m_logo1.gameObject.SetActive(true);
        }
    }

	void ActionConnectionResultReceived (GooglePlayConnectionResult  result) {
		if (result.IsSuccess) {
			Debug.Log("BO: Connected!");
		} else {
			Debug.Log("BO: Cnnection failed with code: " + result.code.ToString());
		}
	}

    /// <summary>
    /// Each step resets the timer and sets its own duration; LateUpdate compares the timer against
    /// that duration to decide when to move on.
    /// </summary>
    void SetStep(animationStep step)
    {
        mStep = step;
        animationTImer = 0;

        switch (mStep)
        {
            case animationStep.Logo_Show:

				{
					animationEndTIme = 2.1f;
					logo_1.alpha = 0;
					logo_2.alpha = 0;
				}

                break;
			case animationStep.Logo_1_ShowAndHide:

				animationEndTIme = 2.1f;
				logo_1.alpha = 0;
				logo = logo_1;
                bg_1.alpha = 1;
				break;
            case animationStep.Logo_2_ShowAndHide:
				animationEndTIme = 2.1f;
				logo_2.alpha = 0;
				logo = logo_2;
				bg_1.alpha = 0;
				bg_2.alpha = 1;
                break;
            case animationStep.Delay:
                {
					animationEndTIme = 0.4f;
                }
                break;
			case animationStep.End:
				isStart = false;
				GoToLobby();
				break;
        }
    }

    void SetNextStep()
    {
        SetStep(mStep + 1);
    }

	public void GoToLobby()
	{
		Application.LoadLevel("Lobby");
	}

	animationStep  mStep = animationStep.None;

	public void LateUpdate () {
        if (isStart)
        {
			animationTImer += Time.deltaTime;
			// rate is elapsed time as a fraction of the step's duration, clamped at 1.
			float rate = Mathf.Min(animationTImer/ animationEndTIme, 1);

			switch( mStep) {
			case animationStep.Logo_Show:
				{
					if(rate <= 0.44f)
					{
						rate = Mathf.Min(Ease.sineOut(rate/ 0.44f), 1);
					}
					else if ( rate >= 0.56f)
					{
						rate = 1- Mathf.Min(Ease.sineOut((rate - 0.56f)/ 0.44f), 1);
					}
					else
					{
						rate = 1;
					}
					logo_2.alpha = rate;
				}
				break;
			case animationStep.Logo_1_ShowAndHide:
				{
					// This step uses absolute seconds: fade in over 1 second, hold until 1.6
					// seconds, then fade out over 0.5 seconds, ending at the step's 2.1-second
					// duration.
					if(animationTImer <= 1.0f)
					{
						rate = Mathf.Min(Ease.sineOut(Mathf.Min(animationTImer/ 1.0f, 1)), 1);
					}
					else if ( animationTImer >= 1.6f)
					{
						rate = 1- Mathf.Min(Ease.sineOut(Mathf.Min((animationTImer - 1.6f)/ 0.5f, 1)), 1);
					}
					else
					{
						rate = 1;
					}
					logo.alpha = rate;
				}
				break;
			case animationStep.Logo_2_ShowAndHide:
				{
					// This step uses fractions of the duration: the first 34 percent fades the
					// logo in, and the last 34 percent fades the logo and bg_2 out together.
					if(rate <= 0.34f)
					{
						rate = Mathf.Min(Ease.sineOut(rate/ 0.34f), 1);
					}
					else if ( rate >= 0.66f)
					{
						bg_2.alpha = 1- Mathf.Min(Ease.sineOut((rate -0.66f)/ 0.34f), 1);
						rate = 1- Mathf.Min(Ease.sineOut((rate - 0.66f)/ 0.34f), 1);
					}
					else
					{
						bg_2.alpha = 1;
						rate = 1;
					}
					logo.alpha = rate;
				}
				break;
			case animationStep.Delay:
				{
					bg_2.alpha =1 - rate;
				}
				break;

			}
            
			if (animationTImer > animationEndTIme)
             {
				SetNextStep();
             }
        }
	}
}
