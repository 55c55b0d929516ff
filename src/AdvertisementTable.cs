/*
 * Loads the advertisements table from a local file and keeps its rows in one static list shared by
 * all instances, which InsertData rebuilds and GetData searches by id.
 */
using System.Collections.Generic;
using UnityEngine;

using Lorneren;

public class AdvertisementTable : DataTable
{
	private const string tableName = "advertisements";


	static List<AdvertisementData> s_datas = new List<AdvertisementData>();
	public static List<AdvertisementData> Datas
	{
		get { return s_datas; }
	}

	public AdvertisementTable()
	{
	}


    public void loadDatas()
    {
        LoadLocalFile(tableName, true);
    }


	public override void InsertData(List<JSONObject> datas)
	{
		if (null != datas)
		{
			Datas.Clear();

			for (int i = 0; i < datas.Count; i++)
			{
				AdvertisementData data = new AdvertisementData(datas[i]);
				if (false == Datas.Contains(data))
				{
					Datas.Add(data);
				}
			}
		}
	}


	/// <summary>
	/// Linear search that returns the first row whose id matches, or null when none does.
	/// </summary>
	public static AdvertisementData GetData(int id)
	{
		for (int i = 0; i < Datas.Count; i++)
		{
			if (Datas[i].id == id)
			{
				return Datas[i];
			}
		}

		return null;
	}
}
