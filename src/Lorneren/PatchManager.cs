/*
 * Keeps a record of patch entries (type, name, URL, version) keyed by name, persisted as JSON in a
 * VersionInfo file under the cache folder. Import accepts either that saved form or a server form
 * with separate table and asset-bundle lists, and Save writes the saved form, so a Load after Save
 * restores the same entries. CheckPatch reads the local record, then replaces the file with the
 * server data.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Lorneren
{
    public class VersionInfo
    {
        public Dictionary<string, PatchInfo> patchInfos = new Dictionary<string, PatchInfo>();

        /// <summary>
        /// Each read creates the cache Assets folder if needed, so callers can open the file path
        /// without checking the directory.
        /// </summary>
        public string fullPath
        {
            get
            {
                System.Text.StringBuilder fullPathBuilder = new System.Text.StringBuilder();
                fullPathBuilder.Append(Application.temporaryCachePath);
                fullPathBuilder.Append("/Assets/");            
                if (!System.IO.Directory.Exists(fullPathBuilder.ToString())) System.IO.Directory.CreateDirectory(fullPathBuilder.ToString());
                fullPathBuilder.Append("VersionInfo");
                return fullPathBuilder.ToString();
            }
        }

        /// <summary>
        /// Opens the file twice, once to log its raw text and once to import it; a missing file
        /// leaves an empty record.
        /// </summary>
        public void Load()
        {
            if (System.IO.File.Exists(fullPath))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fullPath);
                if (fileInfo != null && fileInfo.Exists)
                {
                    using (System.IO.StreamReader reader = fileInfo.OpenText())
                        Debug.Log("text : " + reader.ReadToEnd());
                    using (System.IO.StreamReader reader = fileInfo.OpenText())
                        this.Import(new JSONObject(reader.ReadToEnd()));
                }
            }
            else
            {
                this.patchInfos.Clear();
            }
        }

        /// <summary>
        /// Writes {"VersionInfo":[{"patchType":..,"name":..,"url":..,"version":..},...]} by hand,
        /// each value between quotes; an empty record gives {"VersionInfo":[]}.
        /// </summary>
        public void Save()
        {
            StringBuilder jsonBuilder = new StringBuilder();
            Dictionary<string, List<JSONObject>> data = new Dictionary<string, List<JSONObject>>();

            jsonBuilder.Append("{\"VersionInfo\":[");
            bool isFirst = true;
            foreach (PatchInfo info in this.patchInfos.Values)
            {
                // isFirst puts commas only between objects.
                if (isFirst)
                {
                    jsonBuilder.Append("{");
                    isFirst = false;
                }
                else
                    jsonBuilder.Append(",{");

                jsonBuilder.Append("\"patchType\":\"");
                jsonBuilder.Append(info.patchType.ToString());
                jsonBuilder.Append("\",");

                jsonBuilder.Append("\"name\":\"");
                jsonBuilder.Append(info.name);
                jsonBuilder.Append("\",");

                jsonBuilder.Append("\"url\":\"");
                jsonBuilder.Append(info.url);
                jsonBuilder.Append("\",");

                jsonBuilder.Append("\"version\":\"");
                jsonBuilder.Append(info.version);
                jsonBuilder.Append("\"}");
            }
            jsonBuilder.Append("]}");

            if (System.IO.File.Exists(fullPath))
                System.IO.File.Delete(fullPath);

            System.IO.FileStream aFile = System.IO.File.Open(fullPath, System.IO.FileMode.Create);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(aFile);
            sw.Write(jsonBuilder.ToString());
            sw.Close();
            aFile.Close();
        }

        public PatchInfo ConvertPatchInfo(AssetType assetType, JSONObject data)
        {
            return new PatchInfo()
            {
                patchType = assetType,
                name = data.GetString("name"),
                url = data.GetString("url"),
                version = data.GetString("version")
            };
        }

        /// <summary>
        /// Always starts from an empty record. A "VersionInfo" list is read with each entry's own
        /// patchType; otherwise "entityVersions" entries become Table and "assetVersions" entries
        /// AssetBundle. Names are dictionary keys, so a repeated name across either list makes Add
        /// throw ArgumentException.
        /// </summary>
        public void Import(JSONObject data)
        {
            patchInfos.Clear();

            if (data.Get("VersionInfo") != null)
            {
                List<JSONObject> versionInfos = data.GetJSONList("VersionInfo");

                if (versionInfos != null)
                {
                    for (int i = 0; i < versionInfos.Count; ++i)
                    {
                        // The patchType text read here is the enum name that Save wrote with
                        // ToString.
                        PatchInfo patchInfo = ConvertPatchInfo(Util.Parse<AssetType>(versionInfos[i].GetString("patchType")), versionInfos[i]);
                        patchInfos.Add(patchInfo.name, patchInfo);
                        Debug.Log(patchInfo.name);
                    }
                }
            }
            else
            {
                List<JSONObject> entityVersions = data.GetJSONList("entityVersions");
                List<JSONObject> assetVersions = data.GetJSONList("assetVersions");

                if (entityVersions != null)
                {
                    for (int i = 0; i < entityVersions.Count; ++i)
                    {
                        PatchInfo patchInfo = ConvertPatchInfo(AssetType.Table, entityVersions[i]);
                        patchInfos.Add(patchInfo.name, patchInfo);
                    }
                }

                if (assetVersions != null)
                {
                    for (int i = 0; i < assetVersions.Count; ++i)
                    {
                        PatchInfo patchInfo = ConvertPatchInfo(AssetType.AssetBundle, assetVersions[i]);
                        patchInfos.Add(patchInfo.name, patchInfo);
                    }
                }
            }            
        }
    }

    public class PatchManager
    {
        /// <summary>
        /// The local record is loaded before serverInfo.Save overwrites the same file, so it holds
        /// the previous contents; the server data is then stored as the new local record.
        /// </summary>
        public static void CheckPatch(JSONObject data)
        {
            VersionInfo serverInfo = new VersionInfo();
            VersionInfo localInfo = new VersionInfo();

            localInfo.Load();
            serverInfo.Import(data);
            serverInfo.Save();
         }
    }
}
