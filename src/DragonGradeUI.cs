/*
 * Shows one star for each grade of the given data: grade 3 turns on stars 0 to 2, and null data
 * hides every star.
 */
using UnityEngine;

/// <summary>
/// One star per grade.
/// </summary>
public class DragonGradeUI : MonoBehaviour
{
    public GameObject[] m_stars = new GameObject[0];

    public void Show(UnitData data)
    {
        for (int i = 0; i < m_stars.Length; ++i)
        {
            if (m_stars[i])
            {
                m_stars[i].SetActive(data && i < data.grade);
            }
        }
    }
}
