/*
 * Pools HUD labels that follow scene objects. Idle labels wait off-screen under the manager in
 * mLabelPool, shown ones move to mActiveLabels, and hidden ones come back through DeactiveUnit.
 * Init must be called first with the two cameras each label needs.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowUIManager : UI_Singleton<FollowUIManager>
{
    public GameObject labelPrefab;
    public int cacheCount = 10;

    List<HUDLabel> mLabelPool = new List<HUDLabel>();
    List<HUDLabel> mActiveLabels = new List<HUDLabel>();
    Camera mMainCamera;
    Camera mUICamera;

    public void Init(Camera mainCamera, Camera uiCamera)
    {
        mMainCamera = mainCamera;
        mUICamera = uiCamera;

        for (int i = 0; i < mLabelPool.Count; ++i)
        {
            HUDLabel label = mLabelPool[i];
            label.gameCamera = mMainCamera;
            label.uiCamera = mUICamera;
        }

        // Tops the pool up to cacheCount; labels created later on demand can push it past that.
        for (int i = mLabelPool.Count; i < cacheCount; ++i)
        {
            HUDLabel label = _CreateHUDLabel();
        }
    }

    HUDLabel _CreateHUDLabel()
    {
        GameObject clone = GameObject.Instantiate(labelPrefab) as GameObject;
        HUDLabel label = clone.GetComponent<HUDLabel>();
        label.gameCamera = mMainCamera;
        label.uiCamera = mUICamera;
        // Depth grows with the current pool size, so with two labels already pooled, a new one
        // adds 4 to both widgets' depths.
        label.messageBox.depth += mLabelPool.Count * 2;
        label.label.depth += mLabelPool.Count * 2;
        _AddLabel(label);

        return label;
    }

    HUDLabel _GetHUDLabel(bool isCreate = true)
    {
        if(mLabelPool.Count > 0)
        {
            // The label stays in the pool here; the ActiveObject call in ShowLabel moves it to the
            // active list.
            return mLabelPool[0];
        }
        else
        {
            if(isCreate)
            {
                return _CreateHUDLabel();
            }
        }

        return null;
    }

    public HUDLabel ShowLabel(Transform target, string message, float showTime, bool isWhite, bool isCreate = true,
            System.Action callback = null)
    {
        HUDLabel label = _GetHUDLabel(isCreate);
        if (label != null)
        {
            Instance.ActiveObject(label);
            label.ShowObject(target, message, showTime, isWhite, callback);
        }

        return label;
    }

    public void HideAllLabel()
    {
        // Iterates over a copy because each HideObject call ends in DeactiveUnit, which removes
        // the label from mActiveLabels.
        List<HUDLabel> labelList = new List<HUDLabel>(mActiveLabels);
        for (int i = 0; i < labelList.Count; ++i)
        {
            labelList[i].HideObject();
        }
    }

    public void ActiveObject(HUDLabel label)
    {
        if(mLabelPool.Contains(label))
        {
            mLabelPool.Remove(label);
        }
        if (!mActiveLabels.Contains(label))
        {
            mActiveLabels.Add(label);
        }
    }

    public void DeactiveUnit(HUDLabel label)
    {
        mActiveLabels.Remove(label);
        _AddLabel(label);
    }

    void _AddLabel(HUDLabel label)
    {
        if (label != null)
        {
            label.transform.parent = cachedTransform;
            label.transform.localScale = Vector3.one;
            // Parking far above the view keeps pooled labels out of sight without destroying them.
            label.transform.localPosition = new Vector3(0f, 9999f, 0f);
            if (!mLabelPool.Contains(label))
            {
                mLabelPool.Add(label);
            }
        }
    }
}
