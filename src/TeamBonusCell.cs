using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Team bonus list row: name and its buffs, highlighted when it is the selected one.
/// </summary>
public class TeamBonusCell : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_descLabel;
    public GameObject m_selectObject;

    public void Show(TeamBuffData data, int selectID)
    {
        if (!data)
        {
            return;
        }
        if (m_nameLabel) m_nameLabel.text = data.name;
        if (m_descLabel)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<BuffType, float> kvp in data.Datas)
            {
                lines.Add(string.Format("{0} +{1}%", LangPack.Get(kvp.Key.ToString()), kvp.Value));
            }
            m_descLabel.text = string.Join("\n", lines.ToArray());
        }
        if (m_selectObject) m_selectObject.SetActive(data.id == selectID);
    }
}
