/*
 * Keeps BinDatabase records keyed by int in memory and loads or saves them as one BinaryFormatter
 * graph in a single file. ReadBin replaces the records with the file's contents. Callers then edit
 * the dictionary from GetAllData or call RemoveData, and WriteBin saves the whole dictionary. Both
 * log IO and access errors through TRACE and return false; ReadBin does the same for format
 * errors. Dispose only empties the records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace calrivio
{
    /// <summary>
    /// A binary record file: BinDatabase records by int id, read and written whole.
    /// </summary>
    public class BinParser : IDisposable
    {
        private string m_szFileName;
        private Dictionary<int, BinDatabase> m_data = new Dictionary<int, BinDatabase>();

        public BinParser(string szFileName)
        {
            m_szFileName = szFileName;
        }

        /// <summary>
        /// Loads the records; a missing file reads as none. False when the file can't be read.
        /// </summary>
        public bool ReadBin()
        {
            // Clearing first means a failed read or a wrong file type leaves no records behind.
            m_data.Clear();
            if (!File.Exists(m_szFileName))
                return true;
            try
            {
                using (FileStream fs = File.OpenRead(m_szFileName))
                {
                    // The as-cast gives null when the file holds some other object, so that case
                    // returns false instead of throwing.
                    var data = new BinaryFormatter().Deserialize(fs) as Dictionary<int, BinDatabase>;
                    if (data == null)
                        return false;
                    // This replaces the field, so a dictionary taken earlier from GetAllData no
                    // longer tracks the records.
                    m_data = data;
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is SerializationException || e is UnauthorizedAccessException)
            {
                TRACE.ErrorLn("BinParser ReadBin failed: " + m_szFileName + " " + e.Message);
                return false;
            }
        }

        public bool WriteBin()
        {
            try
            {
                string dir = Path.GetDirectoryName(m_szFileName);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                // File.Create truncates an existing file, so it holds only the current dictionary.
                using (FileStream fs = File.Create(m_szFileName))
                    new BinaryFormatter().Serialize(fs, m_data);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                TRACE.ErrorLn("BinParser WriteBin failed: " + m_szFileName + " " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The records themselves: changes to the dictionary are what WriteBin saves.
        /// </summary>
        public Dictionary<int, BinDatabase> GetAllData()
        {
            return m_data;
        }

        public bool RemoveData(int nID)
        {
            // False when no record had that id.
            return m_data.Remove(nID);
        }

        public void Dispose()
        {
            m_data.Clear();
        }
    }
}
