/*
 * Toggles content between two vertical positions by a drag gesture. The press position is stored,
 * and release compares it with the current pointer.
 */
using UnityEngine;

public class DragButton : MonoBehaviour
{
    public Transform m_contentTransform;
    public static int ON_OFF_INTERVAL_HEIGHT = 25;

    bool isOn = false;

    Vector3 m_pressPt = Vector3.zero;

    void on()
    {
        Debug.Log("on");
        set(true);
    }

    void off()
    {
        Debug.Log("off");
        set(false);
    }

    void set(bool b)
    {
        if (b != isOn)
        {
            isOn = b;

            Vector3 pos = m_contentTransform.localPosition;
            // On places the content ON_OFF_INTERVAL_HEIGHT units up, and off returns it to y = 0.
            pos.y = b ? ON_OFF_INTERVAL_HEIGHT : 0;
            m_contentTransform.localPosition = pos;
        }
    }


    public void onPress()
    {
        m_pressPt = Input.mousePosition;
    }

    public void onRelease()
    {
        Vector3 v = m_pressPt - Input.mousePosition;

        // The drag must exceed 1% of screen height, for example 10.8 pixels on a 1080-pixel
        // screen. Screen y grows upward, so dragging up turns on and dragging down turns off.
        if ((Screen.height * 0.01f) < Mathf.Abs(v.y))
        {
            if (0f < v.y)
                off();
            else
                on();
        }
    }
}
