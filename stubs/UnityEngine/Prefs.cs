// Stands in for UnityEngine.PlayerPrefs: typed values kept in prefs.txt in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> type letter (i, f, s) and the value as text
		static Dictionary<string, (char type, string value)> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

		static Dictionary<string, (char type, string value)> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, (char type, string value)>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 3 && parts[1].Length == 1)
							values[Unescape(parts[0])] = (parts[1][0], Unescape(parts[2]));
					}
				return values;
			}
		}

		internal static void Unload()
		{
			values = null;
		}

		static string Get(string key, char type)
		{
			return Values.TryGetValue(key, out var v) && v.type == type ? v.value : null;
		}

		static void Set(string key, char type, string value)
		{
			Values[key] = (type, value);
			// Each set writes every key to prefs.txt at once in this stub; Unity keeps changes in
			// memory and writes them only on Save or when the application quits.
			Save();
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));

		public static void Save()
		{
			var text = new StringBuilder();
			foreach (var pair in Values)
				text.Append(Escape(pair.Key)).Append('\t').Append(pair.Value.type).Append('\t').Append(Escape(pair.Value.value)).Append('\n');
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, text.ToString());
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
