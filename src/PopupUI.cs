/*
 * Popups form a static stack shared by every popup. ShowPopup loads the view from Resources,
 * places it under the UI root and gives its panel a depth above the popups already open. It then
 * pushes the popup, fills it and plays a short scale-in. HideUI pops the popup, destroys it and
 * then opens the next queued popup, since queued popups open only when the stack is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of every popup. A popup's view is the prefab Resources/Popup/{PopupType}; ShowPopup
/// instantiates it under the UI root, puts it on top of popupStack and fills it through
/// SetPopupInfo. HideUI takes it off the stack and destroys it.
/// </summary>
public class PopupUI : MonoBehaviour
{
    public const string PREFAB_PATH = "Popup/{0}";
    const int BASE_DEPTH = 100;
    const int DEPTH_STEP = 10;
    const float ANIMATION_TIME = 0.15f;

    /// <summary>
    /// Holds a deferred ShowPopup call. It stores no param, so a popup opened from the queue always
    /// receives a null param.
    /// </summary>
    class QueuePopup
    {
        public PopupType popupType;
        public PopupData popupData;
        public Action okAction;
        public Action cancelAction;
    }

    /// <summary>
    /// Ordered bottom to top; the last entry is the one HidePopup closes.
    /// </summary>
    public static List<PopupUI> popupStack = new List<PopupUI>();
    static List<QueuePopup> m_queue = new List<QueuePopup>();

    public PopupType popupType { get; protected set; }
    public bool isAndroidBackButtonClose = true;
    public Action onDestoryCallback;
    public Action EndShowAnimate;

    protected Action m_okAction;
    protected Action m_cancelAction;

    int m_lowDepth;
    /// <summary>
    /// Set when closing starts, so HideUI does its work only once per popup.
    /// </summary>
    bool m_isHidden;

    public int LowDepth
    {
        get { return m_lowDepth; }
    }

    public static PopupUI ShowPopup(PopupType popupType, PopupData popupData = null, Action callback_yes = null, Action callback_no = null, object param = null)
    {
        GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, string.Format(PREFAB_PATH, popupType));
        if (prefab == null)
        {
            Debug.LogError(string.Format("PopupUI.ShowPopup : no view for {0}", popupType));
            return null;
        }

        GameObject go = Instantiate(prefab) as GameObject;
        go.name = popupType.ToString();
        // Without a UIManager or a root, the popup stays at the top of the scene but is still
        // fully set up.
        UIManager uiManager = UI_Singleton<UIManager>.HasInstance ? UI_Singleton<UIManager>.Instance : null;
        if (uiManager && uiManager.uiRoot)
        {
            go.transform.parent = uiManager.uiRoot.transform;
        }
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        PopupUI popup = go.GetComponent<PopupUI>();
        if (popup == null)
        {
            Debug.LogError(string.Format("PopupUI.ShowPopup : {0} has no PopupUI", popupType));
            Destroy(go);
            return null;
        }

        popup.popupType = popupType;
        // Each open popup raises the depth by 10. The first popup gets 100, and a popup opened
        // over two others gets 120.
        popup.m_lowDepth = BASE_DEPTH + popupStack.Count * DEPTH_STEP;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel)
        {
            panel.depth = popup.m_lowDepth;
            panel.sortingOrder = popup.m_lowDepth;
        }
        // The popup is pushed before SetPopupInfo runs, so a subclass already finds itself on the
        // stack while filling in its data.
        popupStack.Add(popup);

        popup.SetPopupInfo(popupType, popupData, callback_yes, callback_no, param);
        popup.StartCoroutine(popup._showAnimation());
        return popup;
    }

    /// <summary>
    /// Shows the popup at once when no popup is open, otherwise after the open ones have closed.
    /// </summary>
    public static void ShowQueuePopup(PopupType popupType, PopupData popupData, Action callback_yes, Action callback_no)
    {
        QueuePopup queuePopup = new QueuePopup();
        queuePopup.popupType = popupType;
        queuePopup.popupData = popupData;
        queuePopup.okAction = callback_yes;
        queuePopup.cancelAction = callback_no;
        m_queue.Add(queuePopup);

        showNextQueuePopup();
    }

    static void showNextQueuePopup()
    {
        // Only one queued popup opens at a time, and only when nothing is open. The next one waits
        // until that popup's HideUI runs.
        if (popupStack.Count == 0 && m_queue.Count > 0)
        {
            QueuePopup queuePopup = m_queue[0];
            m_queue.RemoveAt(0);
            ShowPopup(queuePopup.popupType, queuePopup.popupData, queuePopup.okAction, queuePopup.cancelAction);
        }
    }

    public static void HidePopup()
    {
        if (popupStack.Count > 0)
        {
            popupStack[popupStack.Count - 1].HideUI();
        }
    }

    public static void HideAllPopup()
    {
        // The queue is emptied first; otherwise each HideUI below would open a queued popup while
        // everything is being closed.
        m_queue.Clear();
        // This loop iterates over a copy because HideUI removes each popup from popupStack. It
        // closes popups from top to bottom, and the Clear afterwards drops any destroyed entries
        // that were skipped.
        List<PopupUI> popups = new List<PopupUI>(popupStack);
        for (int i = popups.Count - 1; i >= 0; i--)
        {
            if (popups[i])
            {
                popups[i].HideUI();
            }
        }
        popupStack.Clear();
    }

    public virtual void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        this.popupType = popupType;
        m_okAction = okAction;
        m_cancelAction = cancelAction;
    }

    public virtual void Refresh()
    {
    }

    IEnumerator _showAnimation()
    {
        yield return StartCoroutine(_scaleTo(0.9f, 1.0f));
        if (EndShowAnimate != null)
        {
            EndShowAnimate();
        }
    }

    IEnumerator _scaleTo(float from, float to)
    {
        float time = 0;
        while (time < ANIMATION_TIME)
        {
            // Scale grows linearly over 0.15 s; for example, going from 0.9 to 1.0, it is 0.95 at
            // 0.075 s. The assignment after the loop lands exactly on the end value.
            transform.localScale = Vector3.one * (from + (to - from) * (time / ANIMATION_TIME));
            yield return null;
            time += Time.deltaTime;
        }
        transform.localScale = Vector3.one * to;
    }

    public void HideAnimation()
    {
        if (!m_isHidden)
        {
            StartCoroutine(_hideAnimation());
        }
    }

    IEnumerator _hideAnimation()
    {
        // The popup closes only after it has shrunk back to 0.9.
        yield return StartCoroutine(_scaleTo(1.0f, 0.9f));
        HideUI();
    }

    public void HideUI()
    {
        if (m_isHidden)
        {
            return;
        }
        m_isHidden = true;
        // Unity destroys the object at the end of the frame, so the popup is removed from the
        // stack here. That lets showNextQueuePopup see an empty stack right away.
        popupStack.Remove(this);
        Destroy(gameObject);
        showNextQueuePopup();
    }

    /// <summary>
    /// Button handler: closes the popup, then runs the action it was opened with.
    /// </summary>
    public void OnClickOK()
    {
        // The action is read before HideUI, so it runs after the popup has left the stack. A popup
        // it opens gets its depth from the reduced count.
        Action action = m_okAction;
        HideUI();
        if (action != null)
        {
            action();
        }
    }

    public void OnClickCancel()
    {
        Action action = m_cancelAction;
        HideUI();
        if (action != null)
        {
            action();
        }
    }

    protected virtual void OnDestroy()
    {
        // This also covers popups destroyed without HideUI, so the stack never keeps a destroyed
        // entry.
        popupStack.Remove(this);
        if (onDestoryCallback != null)
        {
            onDestoryCallback();
        }
    }
}
