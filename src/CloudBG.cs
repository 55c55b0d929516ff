/*
 * Makes the object bob up and down around its starting local position by replaying moveCurve over
 * a random duration and height each cycle, while x and z stay fixed.
 */
using UnityEngine;

public class CloudBG : MonoBehaviour
{
    public AnimationCurve moveCurve;
    private float moveDistance = 0.3f;
    private float minAnimationTime = 3f;
    private float maxAnimationTime = 5f;

    private float timer;
    private float animationTime = 1f;

    private Vector3 defaultLocalPosition;
    private Vector3 nextPosition;

    public void Awake()
    {
        defaultLocalPosition = transform.localPosition;
        nextPosition = defaultLocalPosition;
        animationTime = Util.RandFloat(minAnimationTime, maxAnimationTime);
        moveDistance = Util.RandFloat(0.2f, 0.3f);
    }

    void Update()
    {
        timer += Time.deltaTime;
        // per is the cycle's progress from 0 to 1: timer 1.5 with animationTime 3 gives 0.5. On
        // the frame it reaches 1, the timer resets and a new duration and distance are drawn, but
        // this frame still samples the curve at 1.
        float per = Mathf.Clamp01(timer / animationTime);
        if( per >= 1f )
        {
            timer = 0;
            animationTime = Util.RandFloat(minAnimationTime, maxAnimationTime);
            moveDistance = Util.RandFloat(0.2f, 0.3f);
        }

        nextPosition.y = defaultLocalPosition.y + moveCurve.Evaluate(per) * moveDistance;
        transform.localPosition = nextPosition;
    }
}
