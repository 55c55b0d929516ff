// Server stand-in: the game's tables, read from the repo's Resources/ (the same files the client loads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServer
{
	public static class Tables
	{
		public static string Root;
		static readonly Dictionary<string, List<Dictionary<string, object>>> s_tables = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);
		static readonly Random s_random = new Random();

		public static string FindRoot()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "Game.slnx")))
					{
						return Path.Combine(dir.FullName, "Resources");
					}
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		/// <summary>The file a table/text name stands for: Resources/<name>.json, else .txt/.bytes, else the same below Resources/.</summary>
		public static string FindFile(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Contains("..") || !Directory.Exists(Root))
			{
				return null;
			}
			string[] order = { ".json", ".txt", ".bytes" };
			return Directory.EnumerateFiles(Root, name + ".*", new EnumerationOptions { RecurseSubdirectories = true, MatchCasing = MatchCasing.CaseInsensitive })
				.Where(f => order.Contains(Path.GetExtension(f).ToLowerInvariant()))
				.OrderBy(f => Path.GetDirectoryName(f).Length)
				.ThenBy(f => Array.IndexOf(order, Path.GetExtension(f).ToLowerInvariant()))
				.FirstOrDefault();
		}

		/// <summary>A LoadFile name (e.g. "Dragon") → the Resources file the static-data manifest (versions) maps it to.</summary>
		static string Local(string name)
		{
			string file = FindFile("versions");
			JSONObject versions = file == null ? null : new JSONObject(File.ReadAllText(file));
			if (versions != null && versions.Data != null)
			{
				foreach (JSONObject entry in versions.Objects("entityVersions"))
				{
					if (string.Equals(entry.Text("name"), name, StringComparison.OrdinalIgnoreCase))
					{
						return entry.Text("url");
					}
				}
			}
			return name;
		}

		public static List<Dictionary<string, object>> Rows(params string[] names)
		{
			foreach (string name in names)
			{
				List<Dictionary<string, object>> rows;
				if (!s_tables.TryGetValue(name, out rows))
				{
					rows = new List<Dictionary<string, object>>();
					string file = FindFile(Local(name)) ?? FindFile(name);
					if (file != null)
					{
						List<object> list = MiniJSON.Json.Deserialize(File.ReadAllText(file)) as List<object>;
						if (list != null)
						{
							rows = list.OfType<Dictionary<string, object>>().ToList();
						}
					}
					s_tables[name] = rows;
				}
				if (0 < rows.Count)
				{
					return rows;
				}
			}
			return new List<Dictionary<string, object>>();
		}

		public static Dictionary<string, object> Row(string table, int id)
		{
			return Rows(table).FirstOrDefault(r => Id(r) == id);
		}

		public static int Id(Dictionary<string, object> row)
		{
			return Int(row, "ID", "id", "Id");
		}

		public static object Value(Dictionary<string, object> row, params string[] columns)
		{
			if (row == null)
			{
				return null;
			}
			foreach (string column in columns)
			{
				object value;
				if (row.TryGetValue(column, out value) && value != null)
				{
					return value;
				}
			}
			return null;
		}

		public static int Int(Dictionary<string, object> row, params string[] columns)
		{
			return (int)Double(row, columns);
		}

		public static double Double(Dictionary<string, object> row, params string[] columns)
		{
			object value = Value(row, columns);
			if (value is bool)
			{
				return (bool)value ? 1 : 0;
			}
			double number;
			if (value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			return 0;
		}

		public static string Str(Dictionary<string, object> row, params string[] columns)
		{
			object value = Value(row, columns);
			return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static bool Bool(Dictionary<string, object> row, params string[] columns)
		{
			object value = Value(row, columns);
			return value is bool ? (bool)value : (0 != Double(row, columns) || "true".Equals(Str(row, columns), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A list column: a JSON array or a '/' or ',' separated string of numbers.</summary>
		public static List<int> Ints(Dictionary<string, object> row, params string[] columns)
		{
			object value = Value(row, columns);
			List<int> list = new List<int>();
			if (value is List<object>)
			{
				foreach (object item in (List<object>)value)
				{
					list.Add(Convert.ToInt32(item, CultureInfo.InvariantCulture));
				}
			}
			else if (value != null)
			{
				foreach (string part in Convert.ToString(value, CultureInfo.InvariantCulture).Split('/', ',', '|'))
				{
					int number;
					if (int.TryParse(part.Trim(), out number))
					{
						list.Add(number);
					}
				}
			}
			return list;
		}

		/// <summary>True with the given chance; a rate above 1 is read as percent.</summary>
		public static bool Roll(double rate)
		{
			if (1 < rate)
			{
				rate /= 100.0;
			}
			lock (s_random)
			{
				return s_random.NextDouble() < rate;
			}
		}

		public static int Random(int min, int max)
		{
			lock (s_random)
			{
				return s_random.Next(min, max);
			}
		}
	}
}
