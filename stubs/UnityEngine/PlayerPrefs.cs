// Stands in for UnityEngine.PlayerPrefs: keys with int, float or string values, kept in the file
// PlayerPrefs.txt under Application.persistentDataPath (written on every change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		/// <summary>Forgets the loaded values, so they are read again from the (new) data folder.</summary>
		internal static void Unload()
		{
			values = null;
		}

		/// <summary>One line per key: kind (i, f, s), tab, key, tab, value; tabs and newlines escaped.</summary>
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3)
							continue;
						string key = Unescape(parts[1]), text = Unescape(parts[2]);
						if (parts[0] == "i")
							values[key] = int.Parse(text, CultureInfo.InvariantCulture);
						else if (parts[0] == "f")
							values[key] = float.Parse(text, CultureInfo.InvariantCulture);
						else
							values[key] = text;
					}
				return values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			return s.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string text = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : pair.Value.ToString();
				lines.Add(kind + "\t" + Escape(pair.Key) + "\t" + Escape(text));
			}
			File.WriteAllLines(FilePath, lines);
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each Set call writes the whole file at once in this stub, unlike Unity, which keeps
			// changes in memory and writes them to disk only on Save or when the application
			// quits.
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}
}
