/*
 * The CSV is loaded on the first lookup, and again on the first lookup after SetCsvName changes
 * the name. It fills a map from each trimmed key to its cells, and the header's language
 * identifiers give each cell's column. A lookup by key and language yields null when the file,
 * language, key or cell is missing, and the public methods then fall back to the key or the
 * identifier. A list given to SetAvailableLanguages replaces the header's languages as those
 * offered. SetLangage stores any identifier without checking it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SpaceCraft
{
    // Translations read from a CSV text resource: the header row names the languages ("key,english,french,..."),
    // each following row gives a key and its text in each language. Fields may be quoted ("a, b" and "" for a quote).
    // The row of key LanguageName gives each language's own name, shown in the language choice.
    public static class Localization
    {
        private const string _languageNameKey = "LanguageName";

        /// <summary>
        /// Left empty, the languages offered are those of the CSV header.
        /// </summary>
        private static List<string> _availableLanguages = new List<string>();
        private static string _csvName;
        private static string _currentLanguage;
        private static List<string> _csvLanguages;
        private static Dictionary<string, string[]> _rows;

        public static void SetAvailableLanguages(List<string> languages)
        {
            _availableLanguages = new List<string>(languages);
        }

        public static void SetCsvName(string csvName)
        {
            // Clearing _rows makes the next lookup load the new resource; setting the same name
            // keeps the rows already loaded.
            if (_csvName != csvName)
            {
                _csvName = csvName;
                _rows = null;
            }
        }

        public static void SetLangage(string languageId)
        {
            _currentLanguage = languageId;
        }

        public static List<string> GetLangagesIdentifiers()
        {
            if (_availableLanguages.Count > 0)
            {
                return _availableLanguages;
            }
            LoadIfNeeded();
            // With no CSV this is an empty list, never null, because LoadIfNeeded always creates
            // it.
            return _csvLanguages;
        }

        // Each available language's name written in that language (its identifier when the CSV has no name for it).
        public static string[] GetLangagesLocalized()
        {
            List<string> identifiers = GetLangagesIdentifiers();
            string[] names = new string[identifiers.Count];
            for (int i = 0; i < identifiers.Count; i++)
            {
                names[i] = GetLanguageName(identifiers[i]);
            }
            return names;
        }

        public static void SetLangageFromLocalizedString(string localizedLanguageName)
        {
            foreach (string identifier in GetLangagesIdentifiers())
            {
                // Exact match on the shown name; an unknown name leaves the language unchanged.
                if (GetLanguageName(identifier) == localizedLanguageName)
                {
                    SetLangage(identifier);
                    return;
                }
            }
        }

        // The text of the key in the current language; the key itself when it has none.
        public static string GetLocalizedString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            // Before any language is set, _currentLanguage is null, so every key comes back as
            // itself.
            string text = GetCell(key, _currentLanguage);
            return string.IsNullOrEmpty(text) ? key : text;
        }

        private static string GetLanguageName(string languageId)
        {
            string name = GetCell(_languageNameKey, languageId);
            return string.IsNullOrEmpty(name) ? languageId : name;
        }

        private static string GetCell(string key, string languageId)
        {
            LoadIfNeeded();
            // Header cell i is a row's cell i - 1, because the key column was dropped from both
            // when loading.
            int column = languageId == null ? -1 : _csvLanguages.IndexOf(languageId);
            // A row shorter than the header gives null for the languages past its end.
            if (column < 0 || !_rows.TryGetValue(key, out string[] row) || column >= row.Length)
            {
                return null;
            }
            return row[column];
        }

        private static void LoadIfNeeded()
        {
            if (_rows != null)
            {
                return;
            }
            // Set before reading, so a missing or empty resource is tried once; lookups then give
            // nothing until SetCsvName changes the name.
            _rows = new Dictionary<string, string[]>();
            _csvLanguages = new List<string>();

            TextAsset csv = string.IsNullOrEmpty(_csvName) ? null : Resources.Load<TextAsset>(_csvName);
            if (csv == null)
            {
                return;
            }

            List<List<string>> lines = ParseCsv(csv.text);
            if (lines.Count == 0)
            {
                return;
            }
            for (int i = 1; i < lines[0].Count; i++)
            {
                // Trimmed, so a header written with spaces after its commas still matches the
                // identifiers.
                _csvLanguages.Add(lines[0][i].Trim());
            }
            for (int l = 1; l < lines.Count; l++)
            {
                List<string> line = lines[l];
                // A blank line parses as one empty field and is skipped.
                if (line.Count == 0 || string.IsNullOrEmpty(line[0]))
                {
                    continue;
                }
                // A repeated key keeps its last row. The line hello,Hello,Bonjour gives key hello
                // and cells Hello and Bonjour; the cells are not trimmed.
                _rows[line[0].Trim()] = line.GetRange(1, line.Count - 1).ToArray();
            }
        }

        private static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> lines = new List<List<string>>();
            List<string> line = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Inside quotes, commas and line breaks belong to the field.
                if (quoted)
                {
                    // Two quotes in a row inside a quoted field stand for one quote character.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    // The quote itself is dropped and text before it in the field is kept: ab"c,d"
                    // reads as the one field abc,d.
                    quoted = true;
                }
                else if (c == ',')
                {
                    line.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    // A \r\n pair ends one line, not two; a lone \r or \n also ends one.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    line.Add(field.ToString());
                    field.Clear();
                    lines.Add(line);
                    line = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }
            // Adds the last line when the text does not end with a line break; text that does end
            // with one adds nothing here.
            if (field.Length > 0 || line.Count > 0)
            {
                line.Add(field.ToString());
                lines.Add(line);
            }
            return lines;
        }
    }
}
