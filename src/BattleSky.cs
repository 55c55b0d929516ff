using UnityEngine;

public class BattleSky : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        // Stretches the sky to four times the screen width so it stays covered whatever the
        // resolution.
        transform.localScale = new Vector3(Screen.width * 4, 1, 1);
    }
}
