/*
 * Animates reward coins flying across the screen and posts the stage quest reward claim. Play
 * starts _playHalf, which takes pooled QuestCoinEffect objects and sends each from a start point
 * to a midpoint. On arrival each coin waits briefly, then _playHalf2 sends it to the end point and
 * hides it. The first coin to finish in a Play call posts the reward request, guarded by
 * m_isFirst. In sleep mode no coins fly and the request is posted at once.
 */
using UnityEngine;
using System.Collections;
using SA.Common.Pattern;
using System.Collections.Generic;

public class QuestEffectManager : UI_Singleton<QuestEffectManager>
{
    public Transform m_parent;

    public GameObject m_itemObject;

    public AnimationCurve AnimationCurveHalf = new AnimationCurve(
        new Keyframe(0f, 0f, 0f, 1f),
        new Keyframe(1f, 1f, 1f, 0f)
    );
    public AnimationCurve AnimationCurveFinish = new AnimationCurve(
        new Keyframe(0f, 0f, 0f, 1f),
        new Keyframe(1f, 1f, 1f, 0f)
    );

    [Header("Positions")]
    public Transform[] m_startPositionTrans;
    public Transform m_halfPositionTrans;
    public Transform m_endPositionTrans;

    private List<QuestCoinEffect> m_cells = new List<QuestCoinEffect>();

    private void Start()
    {
        if (m_itemObject && m_parent)
        {
            // Prewarms a pool of 30 coins; GetCacheEffect creates more on demand.
            for (int i = 0; i < 30; ++i)
            {
                CreateCoinEffect();
            }
        }
    }

    private QuestCoinEffect CreateCoinEffect()
    {
        GameObject obj = GameObject.Instantiate(m_itemObject) as GameObject;

        QuestCoinEffect item = obj.GetComponent<QuestCoinEffect>();

        if(item)
        {
            item.cacheTransform.parent = m_parent;
            item.cacheTransform.localScale = Vector3.one;
            m_cells.Add(item);

            return item;
        }

        return null;
    }

    /// <summary>
    /// Reuses the first idle coin (status None), otherwise grows the pool. It returns null if the
    /// prefab lacks QuestCoinEffect.
    /// </summary>
    private QuestCoinEffect GetCacheEffect()
    {
        for (int i = 0; i < m_cells.Count; ++i)
        {
            if (m_cells[i].status == QuestCoinEffect.Status.None)
            {
                return m_cells[i];
            }
        }

        return CreateCoinEffect();
    }

    Vector3 randomPosition(Vector3 main, float randRange)
    {
        // Spreads points four times wider horizontally than vertically: with randRange 0.05, x
        // moves up to ±0.1 and y up to ±0.025.
        return main + new Vector3(Random.Range(-randRange * 2, randRange * 2), Random.Range(-randRange * 0.5f, randRange * 0.5f), 0f);
    }

    public void Play(int index, int count)
    {
        if (DDUser.IsSleepMode == true)
        {
            Singleton<DDWWW>.Instance.Post(Config.URL_GAIN_REWARD_STAGE_QUEST, null, null, false);
        }
        else
        {
            m_isFirst = true;
            StartCoroutine(_playHalf(index, count));
        }
    }

    bool m_isFirst = false;

    IEnumerator _playHalf(int index, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            QuestCoinEffect effect = GetCacheEffect();
            
            if (effect)
            {
                // index selects the start point and must be a valid slot of m_startPositionTrans.
                effect.Play(randomPosition(m_startPositionTrans[index].position, 0.05f), randomPosition(m_halfPositionTrans.position, 0.1f), AnimationCurveHalf, 0.25f, (QuestCoinEffect obj) =>
                {
                    StartCoroutine(_playHalf2(obj));
                });

                // Staggers launches by up to 0.3/count seconds each; for example, count 10 waits 0
                // to 0.03 s between coins.
                yield return new WaitForSeconds(Random.Range(0f, 0.3f / count));
            }
        }

        yield return null;
    }

    IEnumerator _playHalf2(QuestCoinEffect effect)
    {
        yield return new WaitForSeconds(Random.Range(0.2f, 0.25f));

        effect.Play(effect.cacheTransform.position, m_endPositionTrans.position, AnimationCurveFinish, 0.5f, (QuestCoinEffect obj) =>
        {
            obj.Hide();

            if (m_isFirst)
            {
                m_isFirst = false;

                Singleton<DDWWW>.Instance.Post(Config.URL_GAIN_REWARD_STAGE_QUEST, null, null, false);
            }
        });

        yield return null;
    }
}
