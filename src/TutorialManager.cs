using System.Collections.Generic;
using SA.Common.Pattern;

/// <summary>
/// Tutorial progress: a positive CurrentTutorialID is the running step, a negative one means the
/// tutorial is over. Each completed step is saved on the server.
/// </summary>
public class TutorialManager
{
    public const int END_TUTORIAL_ID = 43;

    private static TutorialManager s_instance;

    public static TutorialManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new TutorialManager();
            }
            return s_instance;
        }
    }

    public int CurrentTutorialID = 0;

    TutorialTouchGuidePopup m_popup;

    /// <summary>
    /// Starts over from the current step: a guide popup left from before is closed.
    /// </summary>
    public void Init()
    {
        if (m_popup)
        {
            m_popup.HideUI();
        }
        m_popup = null;
    }

    /// <summary>
    /// Opens the guide popup on the current step, or moves an open one on; at the end ID the popup's
    /// Next shows the completion popup.
    /// </summary>
    public void ShowTutorialPopup()
    {
        if (CurrentTutorialID <= 0)
        {
            return;
        }

        if (END_TUTORIAL_ID == CurrentTutorialID)
        {
            if (!m_popup)
            {
                m_popup = PopupUI.ShowPopup(PopupType.TutorialTouchGuidePopup) as TutorialTouchGuidePopup;
            }
            if (m_popup)
            {
                m_popup.Next();
            }
            return;
        }

        TutorialData data = TutorialTable.GetData(CurrentTutorialID);
        if (!data)
        {
            return;
        }

        if (m_popup)
        {
            m_popup.SetTutorial(data);
        }
        else
        {
            m_popup = PopupUI.ShowPopup(PopupType.TutorialTouchGuidePopup, new TutorialTouchGuidePopupData(data)) as TutorialTouchGuidePopup;
        }
    }

    /// <summary>
    /// Closing the popup at the end ID finishes the tutorial.
    /// </summary>
    public void HideTutorialPopup()
    {
        if (m_popup)
        {
            m_popup.HideUI();
        }
        m_popup = null;

        if (END_TUTORIAL_ID == CurrentTutorialID)
        {
            CurrentTutorialID = -1;
        }
    }

    public void CompleteTutorial()
    {
        if (CurrentTutorialID <= 0)
        {
            return;
        }

        CurrentTutorialID = CurrentTutorialID + 1;

        if (Config.isServer)
        {
            Singleton<DDWWW>.Instance.Post(Config.URL_TUTORIAL, new Dictionary<string, object>()
            {
                {"tutorialId", END_TUTORIAL_ID <= CurrentTutorialID ? -1 : CurrentTutorialID}
            }, null, false);
        }
    }
}
