using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Lorneren;

/// <summary>
/// Fetches the static tables before they are loaded: the server's version list goes through
/// PatchManager (saved as VersionInfo), then every table whose version changed or whose file is
/// missing is downloaded to temporaryCachePath/Assets/name, where DataTable.LoadFile reads it.
/// </summary>
public class DownLoadManager : Lorneren.Singleton<DownLoadManager>
{
    private const string STATIC_URL = "static/";
    private const string VERSION_NAME = "versions";

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void GetStaticData(Action callback)
    {
        StartCoroutine(getStaticData(callback));
    }

    private IEnumerator getStaticData(Action callback)
    {
        WWW versionWeb = new WWW(Config.BASE_URL + STATIC_URL + VERSION_NAME);
        while (!versionWeb.isDone)
            yield return null;

        if (string.IsNullOrEmpty(versionWeb.error))
        {
            JSONObject versionData = new JSONObject(versionWeb.text);

            VersionInfo localInfo = new VersionInfo();
            localInfo.Load();
            PatchManager.CheckPatch(versionData);

            VersionInfo serverInfo = new VersionInfo();
            serverInfo.Import(versionData);

            string folder = Application.temporaryCachePath + "/Assets/";
            Directory.CreateDirectory(folder);
            foreach (PatchInfo info in serverInfo.patchInfos.Values)
            {
                if (info.patchType != AssetType.Table)
                    continue;

                PatchInfo localPatch;
                if (File.Exists(folder + info.name) && localInfo.patchInfos.TryGetValue(info.name, out localPatch) && localPatch.version == info.version)
                    continue;

                WWW web = new WWW(Config.BASE_URL + STATIC_URL + info.url);
                while (!web.isDone)
                    yield return null;

                // A failed file is removed so the next start fetches it again even though the
                // version list was already saved.
                if (string.IsNullOrEmpty(web.error))
                {
                    File.WriteAllBytes(folder + info.name, web.bytes);
                }
                else
                {
                    Debug.LogError("DownLoadManager: " + info.name + " " + web.error);
                    File.Delete(folder + info.name);
                }
            }
        }
        else
        {
            Debug.LogError("DownLoadManager: " + versionWeb.error);
        }

        if (callback != null)
            callback();
    }
}
