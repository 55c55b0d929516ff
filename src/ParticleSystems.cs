using UnityEngine;

/// <summary>
/// Group of particle renderers drawn above the popup they sit in.
/// </summary>
public class ParticleSystems : MonoBehaviour
{
    public Renderer[] m_renderers = new Renderer[0];

    public void SetOrder(int order)
    {
        foreach (Renderer renderer in m_renderers)
        {
            if (renderer)
            {
                renderer.sortingOrder = order;
            }
        }
    }
}
