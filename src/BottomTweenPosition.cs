/*
 * Positions this object at Start so it sits Height units past half the UI root's manual height
 * below its parent's origin, and sets that spot as its position tween's start point.
 */
using UnityEngine;

public class BottomTweenPosition : MonoBehaviour {
    public TweenPosition m_tweenPosition;
    public int Height;
    public int Interval;

    private Transform m_trans;

	private void Start () 
    {
        if(null == m_trans)
        {
            m_trans = transform;                
        }

        if (m_tweenPosition)
        {
            Vector3 pos = m_trans.localPosition;
            // With manualHeight 640 and Height 100, y becomes -(320 + 100) = -420; the tween's end
            // point uses Interval the same way.
            pos.y = -(UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f + Height);
            m_trans.localPosition = pos;
            m_tweenPosition.from = pos;
            pos.y = -(UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f + Interval);
            m_tweenPosition.to = pos;
        }
	} 
}
