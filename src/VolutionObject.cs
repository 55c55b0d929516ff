/*
 * Moves the object along a circle of radius 7 around its local origin each frame while active,
 * advancing angle by RealTime.deltaTime.
 */
using UnityEngine;

public class VolutionObject : RHMonoBehaviour
{
    private float angle;
    
    void Update()
    {
        if (cacheGameObject.activeSelf)
        {
            angle += RealTime.deltaTime * 5f;
            angle %= 360f;

            float x = 7 * Mathf.Cos(angle);
            float y = 7 * Mathf.Sin(angle);

            cacheTransform.localPosition = new Vector3(x, y);
        }
    }
}
