/*
 * Shows one buff type as an icon and a value label. BuffUI binds the cell once with SetBuffUI,
 * which picks the icon and hides the cell. After that, Set or Add changes the value: any value
 * other than zero shows the cell with the new number, and zero hides it again.
 */
using UnityEngine;

/// <summary>
/// One buff icon of BuffUI with its value; shown while the value is not zero.
/// </summary>
public class BuffCell : RHMonoBehaviour
{
    public enum Status
    {
        Show,
        Hide,
    }

    public UISprite m_iconSprite;
    public UILabel m_valueLabel;

    BuffUI m_buffUI;

    public BuffType buffType { get; protected set; }
    public float value { get; protected set; }
    public Status status { get; protected set; }

    public void SetBuffUI(BuffUI buffUI, BuffType buffType)
    {
        m_buffUI = buffUI;
        this.buffType = buffType;
        if (m_iconSprite)
        {
            // The sprite name is buff_ followed by the lower-cased type name, so HP gives buff_hp.
            m_iconSprite.spriteName = string.Format("buff_{0}", buffType.ToString().ToLower());
        }
        Hide();
    }

    public void Set(float v)
    {
        value = v;
        // The float is compared exactly with 0, so only a value that is exactly zero hides the
        // cell.
        if (0f == v)
        {
            Hide();
            return;
        }
        status = Status.Show;
        cacheGameObject.SetActive(true);
        if (m_valueLabel)
        {
            m_valueLabel.text = string.Format("+{0}", v);
        }
    }

    public void Add(float v)
    {
        // Values add up: Set(2) followed by Add(3) shows +5, and a further Add(-5) brings the
        // value to 0, which hides the cell.
        Set(value + v);
    }

    public void Hide()
    {
        status = Status.Hide;
        cacheGameObject.SetActive(false);
    }
}
