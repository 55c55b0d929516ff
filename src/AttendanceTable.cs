/*
 * Loads the attendance table from a local file into a static list that every instance shares.
 * InsertData clears and refills it only when given a non-null list, and GetData returns the first
 * row with the requested id, or null.
 */
using System.Collections.Generic;
using UnityEngine;

using Lorneren;

public class AttendanceTable : DataTable
{
	private const string tableName = "attendance";


	static List<AttendanceData> s_datas = new List<AttendanceData>();
	public static List<AttendanceData> Datas
	{
		get { return s_datas; }
	}

	public AttendanceTable()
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
				AttendanceData data = new AttendanceData(datas[i]);
				if (false == Datas.Contains(data))
				{
					Datas.Add(data);
				}
			}
		}
	}


	public static AttendanceData GetData(int id)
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
