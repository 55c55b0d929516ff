using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Base of the static data tables: reads a JSON list of rows and hands it to InsertData.
	/// </summary>
	public abstract class DataTable
	{
		/// <summary>
		/// Reads a downloaded table from temporaryCachePath/Assets/name. A missing file leaves the
		/// table as it was.
		/// </summary>
		public void LoadFile(string name)
		{
			string path = Application.temporaryCachePath + "/Assets/" + name;
			if (false == File.Exists(path))
			{
				Debug.LogWarning("DataTable: no file " + path);
				return;
			}

			InsertData(Parse(File.ReadAllText(path)));
		}

		/// <summary>
		/// Reads the table shipped as a Resources text asset; isJson false means tab-separated text.
		/// </summary>
		public void LoadLocalFile(string name, bool isJson)
		{
			TextAsset asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.LogWarning("DataTable: no resource " + name);
				return;
			}

			InsertData(Parse(isJson ? asset.text : JSONObject.TsvToJson(asset.text)));
		}

		public abstract void InsertData(List<JSONObject> datas);

		static List<JSONObject> Parse(string text)
		{
			List<object> rows = JSONObject.Deserialize(text) as List<object>;
			if (rows == null)
			{
				return null;
			}

			List<JSONObject> datas = new List<JSONObject>();
			for (int i = 0; i < rows.Count; i++)
			{
				Dictionary<string, object> row = rows[i] as Dictionary<string, object>;
				if (row != null)
				{
					datas.Add(new JSONObject(row));
				}
			}
			return datas;
		}
	}
}
