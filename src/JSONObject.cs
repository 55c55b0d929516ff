/*
 * Holds a JSON object as a string-keyed dictionary parsed by MiniJSON and reads typed values from
 * it. It converts between numeric types and yields defaults for missing or mismatched entries.
 * Nested objects and arrays are read through GetJSONObject, GetList and GetJSONList, which wrap or
 * convert the stored dictionaries and lists. Static helpers turn CSV or TSV text with a header row
 * into a JSON array of objects. They split each line with SplitQuotedLine and write numbers and
 * booleans unquoted.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MiniJSON;

public class JSONObject
{
	Dictionary<string, object> mData = new Dictionary<string, object>();


	public JSONObject()
	{

	}

	public JSONObject(string jsonString)
	{
		// The as-cast leaves mData null when the text is not a JSON object, for example an array,
		// and every getter then returns its default.
		mData = Json.Deserialize(jsonString) as Dictionary<string, object>;
	}


	public JSONObject(Dictionary<string, object> data)
	{
		// The given dictionary is kept, not copied, so changes through either reference are seen
		// by both.
		mData = data;
	}

	public Dictionary<string, object> Data { get { return mData; } }


	public static string CsvToJson(string value)
	{
		if (value == null)
			return null;

		// Rows are split on the platform newline with empty lines dropped, and at least a header
		// and one data row are required.
		string[] lines = (value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		if (lines.Length < 2)
		{
			throw new System.Exception("Must have header line.");
		}

		string[] headers = SplitQuotedLine(lines[0], ',');

		StringBuilder jsonStringBuilder = new StringBuilder();
		jsonStringBuilder.Append("[");

		for (int i = 1; i < lines.Length; i++)
		{
			string[] fields = SplitQuotedLine(lines[i], ',');

			// The count is taken after quote-aware splitting, so a,"b,c" has two fields and needs
			// two headers.
			if (fields.Length != headers.Length)
			{
				throw new System.Exception("Field count must match header count.");
			}

			jsonStringBuilder.Append("{");
			for (int f = 0; f < fields.Length; f++)
			{
				jsonStringBuilder.Append(string.Format("\"{0}\":", headers[f]));
				int dummyInt = 0;
				float dummyFloat = 0;
				bool dummyBool = false;
				// A field such as 3, 2.5 or True is written unquoted; True is written as true, since
				// JSON booleans are lower case.
				if (int.TryParse(fields[f], out dummyInt) || float.TryParse(fields[f], out dummyFloat) || bool.TryParse(fields[f], out dummyBool))
				{
					// A leading + is dropped and surrounding spaces are trimmed, so " +5" is
					// written as 5.
					jsonStringBuilder.Append(bool.TryParse(fields[f], out dummyBool) ? (dummyBool ? "true" : "false") : fields[f].Trim().TrimStart('+'));
				}
				else
				{
					// Outer quotes of a quoted field are removed and "" becomes a quote, then
					// backslashes and quotes are escaped for JSON.
					string field = fields[f];
					if (field.Length >= 2 && field[0] == '"' && field[field.Length - 1] == '"')
						field = field.Substring(1, field.Length - 2).Replace("\"\"", "\"");
					jsonStringBuilder.Append(string.Format("\"{0}\"", field.Replace("\\", "\\\\").Replace("\"", "\\\"")));
				}

				if (f < fields.Length - 1)
				{
					jsonStringBuilder.Append(",");
				}
			}

			jsonStringBuilder.Append("}");
			// Rows are separated by ",\n", and AppendLine puts a newline after the closing
			// bracket.
			if (i < lines.Length - 1)
			{
				jsonStringBuilder.Append(",\n");
			}
		}

		jsonStringBuilder.AppendLine("]");
		return jsonStringBuilder.ToString();
	}

	/// <summary>
	/// TSV 데이터를 Json 데이터로 변환한다.
	/// </summary>
	/// <param name="value">tsv 데이터</param>
	public static string TsvToJson(string value)
	{
		if (value == null)
			return null;

		// 엔터키로 행 구분 후 null String array를 제거함
		string[] lines = (value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		if (lines.Length < 2)
		{
			throw new System.Exception("Must have header line.");
		}
		// 탭으로 분리
		string[] headers = SplitQuotedLine(lines[0], (char)9);

		StringBuilder jsonStringBuilder = new StringBuilder();
		jsonStringBuilder.Append("[");

		for (int i = 1; i < lines.Length; i++)
		{
			string[] fields = SplitQuotedLine(lines[i], (char)9);

			if (fields.Length != headers.Length)
			{
				throw new System.Exception("Field count must match header count.");
			}

			jsonStringBuilder.Append("{");
			for (int f = 0; f < fields.Length; f++)
			{
				jsonStringBuilder.Append(string.Format("\"{0}\":", headers[f]));
				int dummyInt = 0;
				float dummyFloat = 0;
				bool dummyBool = false;
				if (int.TryParse(fields[f], out dummyInt) || float.TryParse(fields[f], out dummyFloat) || bool.TryParse(fields[f], out dummyBool))
				{
					jsonStringBuilder.Append(bool.TryParse(fields[f], out dummyBool) ? (dummyBool ? "true" : "false") : fields[f].Trim().TrimStart('+'));
				}
				else
				{
					// An already escaped \" is first turned back into a quote so it is not escaped
					// twice; both ab\"c and ab"c come out as ab\"c. Unlike CsvToJson, surrounding
					// quotes stay as escaped characters and backslashes are not doubled.
					jsonStringBuilder.Append(string.Format("\"{0}\"", fields[f].Replace("\\\"", "\"").Replace("\"", "\\\"")));
				}

				if (f < fields.Length - 1)
				{
					jsonStringBuilder.Append(",");
				}
			}

			jsonStringBuilder.Append("}");
			if (i < lines.Length - 1)
			{
				jsonStringBuilder.Append(",\n");
			}
		}

		jsonStringBuilder.AppendLine("]");
		return jsonStringBuilder.ToString();
	}

	/// <summary>
	/// Each match is either a quoted field, in which "" stands for a quote, or a run of
	/// non-separator characters, and it must start at the line start or right after a separator.
	/// For a,"b,c",,d this yields a, "b,c" with its quotes, an empty field and d. Carriage returns
	/// are removed from each field.
	/// </summary>
	public static string[] SplitQuotedLine(string value, char separator)
	{
		List<string> splitLine = new List<string>();

		Regex r = new Regex(
		  string.Format("(?<=^|{0})(\"(?:[^\"]|\"\")*\"|[^{0}]*)", separator)
		);
		var matches = r.Matches(value);

		foreach (Match m in matches)
		{
			// Get the matching string.
			splitLine.Add(m.Value.Replace("\r", string.Empty));
		}

		return splitLine.ToArray();
	}

	#region STATIC
	public static object Deserialize(string jsonString)
	{
		// Null text gives null; any other input goes to MiniJSON unchanged.
		if (jsonString == null) return null;
		return Json.Deserialize(jsonString);
	}

	public static string Serialize(object obj)
	{
		return Json.Serialize(obj);
	}
	#endregion

	#region BASE
	public override string ToString()
	{
		if (mData == null) return string.Empty;
		return Json.Serialize(mData);
	}

	public object Get(string name)
	{
		if (mData == null || !mData.ContainsKey(name)) return null;
		return mData[name];
	}

	/// <summary>
	/// A missing key gives default(T). Numbers stored as int, long, float or double are converted
	/// to the requested numeric type with Convert, which rounds to the nearest even value: a stored
	/// 2.7 read as int gives 3, and 2.5 gives 2. A number read as a string is formatted with "{0}",
	/// and any other type mismatch gives default(T).
	/// </summary>
	private T GetValue<T>(string name)
	{
		object obj = Get(name);
		if (obj == null) return default(T);
		// An empty stored array read as an array type comes back as a fresh empty array of the
		// requested element type.
		if (typeof(Array).IsAssignableFrom(typeof(T)) && ((Array)obj).Length <= 0)
		{
			return (T)(object)new ArrayList().ToArray(typeof(T).GetElementType());
		}

		if (obj is float || obj is double || obj is int || obj is long)
		{
			if (typeof(T) == typeof(int) || typeof(T) == typeof(long))
			{
				if (obj is T)
					return ((T)obj);
				if (typeof(T) == typeof(int))
					return (T)(object)System.Convert.ToInt32(obj);
				if (typeof(T) == typeof(long))
					return (T)(object)System.Convert.ToInt64(obj);
			}
			else if (typeof(T) == typeof(float) || typeof(T) == typeof(double))
			{
				if (obj is T)
					return ((T)obj);
				if (typeof(T) == typeof(float))
					return (T)(object)System.Convert.ToSingle(obj);
				if (typeof(T) == typeof(double))
					return (T)(object)System.Convert.ToDouble(obj);
			}
			else if (typeof(T) == typeof(string))
			{
				return (T)(object)string.Format("{0}", obj);
			}
		}
		else if (obj is T)
		{
			return ((T)obj);
		}
		else
			return default(T);
		return default(T);
	}

	/// <summary>
	/// Same conversions, but a missing key or a mismatch returns defaultValue, and numbers are not
	/// formatted as strings, so reading a stored 3 with GetString(name, "x") gives "x".
	/// </summary>
	private T GetValue<T>(string name, T defaultValue)
	{
		object obj = Get(name);
		if (obj == null) return defaultValue;

		if (typeof(Array).IsAssignableFrom(typeof(T)) && ((Array)obj).Length <= 0)
		{
			return (T)(object)new ArrayList().ToArray(typeof(T).GetElementType());
		}

		if (obj is float || obj is double || obj is int || obj is long)
		{
			if (typeof(T) == typeof(int) || typeof(T) == typeof(long))
			{
				if (obj is T)
					return ((T)obj);
				if (typeof(T) == typeof(int))
					return (T)(object)System.Convert.ToInt32(obj);
				if (typeof(T) == typeof(long))
					return (T)(object)System.Convert.ToInt64(obj);
			}
			else if (typeof(T) == typeof(float) || typeof(T) == typeof(double))
			{
				if (obj is T)
					return ((T)obj);
				if (typeof(T) == typeof(float))
					return (T)(object)System.Convert.ToSingle(obj);
				if (typeof(T) == typeof(double))
					return (T)(object)System.Convert.ToDouble(obj);
			}
		}
		else if (obj is T)
		{
			return (T)obj;
		}

		return defaultValue;
	}
	#endregion


	#region PUBLIC
	public bool GetBoolean(string name)
	{
		return GetValue<bool>(name);
	}

	public bool GetBoolean(string name, bool defaultValue)
	{
		return GetValue<bool>(name, defaultValue);
	}

	public double GetDouble(string name)
	{
		return GetValue<double>(name);
	}

	public float GetFloat(string name)
	{
		return GetValue<float>(name);
	}

	public float GetFloat(string name, float defaultValue)
	{
		return GetValue<float>(name, defaultValue);
	}


	public int GetInt(string name)
	{
		return GetValue<int>(name);
	}

	public int GetInt(string name, int defaultValue)
	{
		return GetValue<int>(name, defaultValue);
	}

	public long GetLong(string name)
	{
		object obj = Get(name);
		// Only integer values count, so a stored double such as 1.0 yields 0.
		if (!(obj is int) && !(obj is long)) return 0;
		return System.Convert.ToInt64(obj);
	}

	public string GetString(string name)
	{
		return GetValue<string>(name);
	}

	public string GetString(string name, string defaultValue)
	{
		return GetValue<string>(name, defaultValue);
	}

	public DateTime GetDataTime(string name)
	{
		// Returns a value only when the stored object is already a DateTime; text dates give
		// default(DateTime).
		return GetValue<DateTime>(name);
	}

	public DateTime GetDataTime(string name, DateTime defaultValue)
	{
		return GetValue<DateTime>(name, defaultValue);
	}

	public JSONObject GetJSONObject(string name)
	{
		// The result wraps the nested dictionary itself, so edits made through it change this
		// object's data.
		Dictionary<string, object> obj = GetValue<Dictionary<string, object>>(name);
		if (obj == null) return null;
		JSONObject retObj = new JSONObject(obj);
		return retObj;
	}
	#endregion

	#region LIST
	public List<T> GetList<T>(string name)
	{
		// The stored value must be a List<object>. Elements that fit T are converted and the rest
		// are skipped, so [1, 2.5, "x"] read through GetIntList gives [1]. A missing key or a
		// non-list gives null, not an empty list.
		List<object> list = GetValue<List<object>>(name);
		if (list != null)
		{
			List<T> retList = new List<T>();
			foreach (object obj in list)
			{
				if (obj is int || obj is long)
				{
					if (obj is T)
						retList.Add((T)obj);
					else if (typeof(T) == typeof(int))
						retList.Add((T)(object)System.Convert.ToInt32(obj));
					else if (typeof(T) == typeof(long))
						retList.Add((T)(object)System.Convert.ToInt64(obj));
				}
				else if (obj is float || obj is double)
				{
					if (obj is T)
						retList.Add((T)obj);
					else if (typeof(T) == typeof(float))
						retList.Add((T)(object)System.Convert.ToSingle(obj));
					else if (typeof(T) == typeof(double))
						retList.Add((T)(object)System.Convert.ToDouble(obj));
				}
				else if (obj is T)
					retList.Add((T)obj);
			}
			return retList;
		}
		return null;
	}

	public List<JSONObject> GetJSONList(string name)
	{
		// Only elements that are dictionaries survive, each wrapped without copying.
		List<Dictionary<string, object>> list = GetList<Dictionary<string, object>>(name);
		if (list == null) return null;
		List<JSONObject> retList = new List<JSONObject>();
		for (int i = 0; i < list.Count; ++i)
		{
			retList.Add(new JSONObject(list[i]));
		}
		return retList;
	}

	public List<bool> GetBooleanList(string name)
	{
		return GetList<bool>(name);
	}

	public List<double> GetDoubleList(string name)
	{
		return GetList<double>(name);
	}

	public List<int> GetIntList(string name)
	{
		return GetList<int>(name);
	}

	public List<long> GetLongList(string name)
	{
		return GetList<long>(name);
	}

	public List<string> GetStringList(string name)
	{
		return GetList<string>(name);
	}
	#endregion
}
