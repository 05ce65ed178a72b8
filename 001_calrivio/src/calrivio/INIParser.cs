/*
 * Keeps an ini file in memory as sections of key/value dictionaries. Open reads the file into
 * m_sections, ReadValue looks values up there, and WriteValue changes one value and then rewrites
 * the whole file from the dictionaries. Open must come first for writes to reach a file. Comment
 * and blank lines are not kept, so the first write drops them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace calrivio
{
    /// <summary>
    /// Reads and writes an ini file of [section] headers and key=value lines. Keys are
    /// case-sensitive; a write saves the whole file at once.
    /// </summary>
    public class INIParser
    {
        private string m_path = null;
        private readonly Dictionary<string, Dictionary<string, string>> m_sections = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Loads the file; a missing file opens as empty and is created by the first write.
        /// </summary>
        public void Open(string path)
        {
            m_path = path;
            // Reopening starts from an empty table, so keys from a previously opened file do not
            // carry over.
            m_sections.Clear();
            if (!File.Exists(path))
                return;
            // Key lines before the first header go into a section with an empty name. A write
            // saves that section as "[]", and a reload reads it back into the same section.
            string section = "";
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int pos = line.IndexOf('=');
                // Lines without '=', or with nothing before it such as "=x", are skipped.
                if (pos <= 0)
                    continue;
                // Only the first '=' splits, so "a = b=c" stores key "a" with value "b=c". A
                // repeated key keeps its last value.
                Section(section)[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
        }

        public string ReadValue(string section, string key, string def)
        {
            Dictionary<string, string> keys;
            string value;
            if (m_sections.TryGetValue(section, out keys) && keys.TryGetValue(key, out value))
                return value;
            return def;
        }

        public void WriteValue(string section, string key, string value)
        {
            Section(section)[key] = value;
            // Without Open the change stays in memory only.
            if (m_path == null)
                return;
            string dir = Path.GetDirectoryName(m_path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> s in m_sections)
            {
                sb.Append('[').Append(s.Key).Append("]\n");
                foreach (KeyValuePair<string, string> kv in s.Value)
                    sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
            }
            // Written without a byte-order mark and with '\n' line ends; ReadAllLines in Open
            // accepts both.
            File.WriteAllText(m_path, sb.ToString(), new UTF8Encoding(false));
        }

        private Dictionary<string, string> Section(string name)
        {
            Dictionary<string, string> keys;
            if (!m_sections.TryGetValue(name, out keys))
            {
                keys = new Dictionary<string, string>();
                m_sections.Add(name, keys);
            }
            return keys;
        }
    }
}
