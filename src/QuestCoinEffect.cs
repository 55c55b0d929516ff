/*
 * Moves a pooled coin from one position to another over a set time, easing along an
 * AnimationCurve, then hands itself to a callback so the owner can recycle it. Play marks it busy,
 * shows it and starts the coroutine that drives the position. Hide is the only way back to the
 * free state, because reaching the target does not reset status.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Pooled coin that flies from one point to another along a curve; status None means free for reuse.
/// </summary>
public class QuestCoinEffect : RHMonoBehaviour
{
    public enum Status
    {
        None,
        Play,
    }

    public Status status { get; protected set; }

    void Awake()
    {
        cacheGameObject.SetActive(false);
    }

    public void Play(Vector3 from, Vector3 to, AnimationCurve curve, float duration, Action<QuestCoinEffect> finishedCallback)
    {
        status = Status.Play;
        cacheGameObject.SetActive(true);
        cacheTransform.position = from;
        StartCoroutine(move(from, to, curve, duration, finishedCallback));
    }

    IEnumerator move(Vector3 from, Vector3 to, AnimationCurve curve, float duration, Action<QuestCoinEffect> finishedCallback)
    {
        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            // The curve output is the lerp fraction, and the clamp keeps the input within 0..1
            // when the last frame overshoots. For example, with duration 0.5 and time 0.52 the
            // curve is read at 1.
            cacheTransform.position = Vector3.Lerp(from, to, curve.Evaluate(Mathf.Clamp01(time / duration)));
            yield return null;
        }
        // Snaps exactly onto the target, since the curve's value at 1 need not be 1. A zero
        // duration skips the loop, so the coin jumps straight here and the callback fires on the
        // same frame.
        cacheTransform.position = to;
        if (finishedCallback != null)
        {
            finishedCallback(this);
        }
    }

    public void Hide()
    {
        status = Status.None;
        cacheGameObject.SetActive(false);
    }
}
