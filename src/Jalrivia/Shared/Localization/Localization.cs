using System.Collections.Generic;
using System.Text;

namespace Jalrivia.Shared.Localization
{
	/// <summary>
	/// The localized texts by key. A CSV file holds a header row "KEY,&lt;language&gt;,..." and a row
	/// per key with its text in each language (quoted fields may hold commas, quotes as "" and line
	/// breaks). Get returns the text of the selected language, or the key itself when there is none.
	/// </summary>
	public static class Localization
	{
		private static readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();
		private static string currentLanguage;

		/// <summary>
		/// True once a CSV has been loaded.
		/// </summary>
		public static bool localizationHasBeenSet { get; private set; }

		/// <summary>
		/// The selected language (a header name of the CSV); the first loaded one by default.
		/// </summary>
		public static string language
		{
			get { return currentLanguage; }
			set { currentLanguage = value; }
		}

		/// <summary>
		/// Reads a CSV; merge keeps the texts loaded before (a newer text of a key replaces the
		/// older), else they are dropped first. Null or empty bytes load nothing and return false.
		/// </summary>
		public static bool LoadCSV(byte[] bytes, bool merge)
		{
			if (bytes == null || bytes.Length == 0) return false;

			var rows = ParseCSV(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
			if (rows.Count == 0) return false;

			if (!merge) texts.Clear();
			var header = rows[0];
			for (int column = 1; column < header.Count; column++)
			{
				Dictionary<string, string> table;
				if (!texts.TryGetValue(header[column], out table))
				{
					texts[header[column]] = table = new Dictionary<string, string>();
				}
				for (int row = 1; row < rows.Count; row++)
				{
					if (rows[row].Count > column && rows[row][0].Length > 0)
					{
						table[rows[row][0]] = rows[row][column];
					}
				}
			}

			if ((currentLanguage == null || !texts.ContainsKey(currentLanguage)) && header.Count > 1)
			{
				currentLanguage = header[1];
			}
			localizationHasBeenSet = true;
			return true;
		}

		public static string Get(string key)
		{
			Dictionary<string, string> table;
			string value;
			if (key != null && currentLanguage != null && texts.TryGetValue(currentLanguage, out table) && table.TryGetValue(key, out value))
			{
				return value;
			}
			return key;
		}

		private static List<List<string>> ParseCSV(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else field.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(field.ToString()); field.Length = 0; }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(field.ToString());
					field.Length = 0;
					if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
					row = new List<string>();
				}
				else field.Append(c);
			}
			row.Add(field.ToString());
			if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
			return rows;
		}
	}
}
