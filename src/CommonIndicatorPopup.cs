/*
 * Hides the shared indicator through its manager once a delay in seconds has passed, waiting in a
 * coroutine on this popup.
 */
using UnityEngine;
using System.Collections;

#region CommonIndicatorPopupData
public class CommonIndicatorPopup : PopupUI
{
    public void Hide(float delay)
    {
        StartCoroutine(_hide(delay));
    }

    IEnumerator _hide(float delay)
    {
        yield return new WaitForSeconds(delay);
        CommonIndicatorManager.instance.Hide();
    }
}
#endregion
