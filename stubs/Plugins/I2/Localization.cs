// Stand-in for the I2 Localization plug-in: sources of terms imported from CSV (a "Key" column, then
// one column per language, "Name [code]"), the current language, and ScriptLocalization.Get.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace I2.Loc
{
	public class LanguageSource
	{
		private readonly List<string> _languages = new List<string>();
		private readonly List<string> _codes = new List<string>();
		private readonly Dictionary<string, string[]> _terms = new Dictionary<string, string[]>();

		internal IList<string> Languages
		{
			get { return _languages; }
		}

		internal string CodeOf(string language)
		{
			var index = _languages.IndexOf(language);
			return index < 0 ? null : _codes[index];
		}

		internal string Translate(string term, string language)
		{
			string[] texts;
			var index = _languages.IndexOf(language);
			return index >= 0 && _terms.TryGetValue(term, out texts) && index < texts.Length ? texts[index] : null;
		}

		/// <summary>Reads the terms of a CSV sheet; Replace drops the terms held before. Returns an
		/// error text, empty when all went well.</summary>
		public string Import_CSV(string category, string csvString, eSpreadsheetUpdateMode updateMode, char separator)
		{
			var rows = LocalizationReader.ReadCSV(csvString, separator);
			if (rows.Count == 0 || rows[0].Length < 2 || rows[0][0] != "Key")
				return "Bad Spreadsheet Format. The first column must be named 'Key'";
			if (updateMode == eSpreadsheetUpdateMode.Replace)
			{
				_terms.Clear();
				_languages.Clear();
				_codes.Clear();
			}
			var header = rows[0];
			var first = header.Length > 2 && header[1] == "Type" ? (header.Length > 3 && header[2] == "Desc" ? 3 : 2) : 1;
			var columns = new List<int>();
			for (var c = first; c < header.Length; c++)
			{
				var name = header[c];
				var code = string.Empty;
				var bracket = name.IndexOf('[');
				if (bracket > 0)
				{
					code = name.Substring(bracket + 1).TrimEnd(']', ' ');
					name = name.Substring(0, bracket).Trim();
				}
				var index = _languages.IndexOf(name);
				if (index < 0)
				{
					_languages.Add(name);
					_codes.Add(code);
					index = _languages.Count - 1;
				}
				columns.Add(index);
			}
			foreach (var row in rows.Skip(1).Where(r => r.Length > 0 && r[0].Length > 0))
			{
				var key = string.IsNullOrEmpty(category) ? row[0] : category + "/" + row[0];
				string[] texts;
				if (!_terms.TryGetValue(key, out texts) || texts.Length < _languages.Count)
				{
					var grown = new string[_languages.Count];
					if (texts != null)
						Array.Copy(texts, grown, texts.Length);
					_terms[key] = texts = grown;
				}
				for (var c = 0; c < columns.Count && first + c < row.Length; c++)
					texts[columns[c]] = row[first + c];
			}
			return string.Empty;
		}
	}

	public static class LocalizationManager
	{
		private static string _currentLanguage;

		public static List<LanguageSource> Sources { get; } = new List<LanguageSource>();

		/// <summary>Makes sure there is a source to import into.</summary>
		public static void UpdateSources()
		{
			if (Sources.Count == 0)
				Sources.Add(new LanguageSource());
		}

		/// <summary>
		/// All three flags are ignored here and the name must match exactly. In I2 Localization,
		/// allowDiscartingRegion lets a name match a language with a region, such as English with
		/// English (Canada).
		/// </summary>
		public static bool HasLanguage(string language, bool allowDiscartingRegion = true, bool initialize = true, bool skipDisabled = true)
		{
			return Sources.Any(s => s.Languages.Contains(language));
		}

		public static string CurrentLanguage
		{
			get { return _currentLanguage ?? Sources.SelectMany(s => s.Languages).FirstOrDefault(); }
			set { _currentLanguage = value; }
		}

		public static string CurrentLanguageCode
		{
			get { return Sources.Select(s => s.CodeOf(CurrentLanguage)).FirstOrDefault(c => c != null); }
		}

		public static string GetTranslation(string term)
		{
			return Sources.Select(s => s.Translate(term, CurrentLanguage)).FirstOrDefault(t => t != null);
		}

		/// <summary>Refreshes localized components; scripts ask ScriptLocalization themselves.</summary>
		public static void LocalizeAll(bool force = false)
		{
		}
	}

	public static class ScriptLocalization
	{
		/// <summary>The term in the current language; null when there is none.</summary>
		public static string Get(string term)
		{
			return LocalizationManager.GetTranslation(term);
		}
	}

	public static class LocalizationReader
	{
		public static string ReadCSVfile(string path, Encoding encoding)
		{
			return File.ReadAllText(path, encoding);
		}

		/// <summary>Rows of cells; a cell in double quotes may hold the separator, new lines and "".</summary>
		internal static List<string[]> ReadCSV(string text, char separator)
		{
			var rows = new List<string[]>();
			var row = new List<string>();
			var cell = new StringBuilder();
			var quoted = false;
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else if (c == '"')
						quoted = false;
					else
						cell.Append(c);
				}
				else if (c == '"')
					quoted = true;
				else if (c == separator)
				{
					row.Add(cell.ToString());
					cell.Clear();
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
						i++;
					row.Add(cell.ToString());
					cell.Clear();
					rows.Add(row.ToArray());
					row.Clear();
				}
				else
					cell.Append(c);
			}
			if (cell.Length > 0 || row.Count > 0)
			{
				row.Add(cell.ToString());
				rows.Add(row.ToArray());
			}
			return rows;
		}
	}
}
