namespace calrivio
{
    /// <summary>
    /// The update engine's persistent settings by section (Login, Update, Last, ...), kept in
    /// update.ini in the work directory.
    /// </summary>
    public class UpdateIni : Singleton<UpdateIni>
    {
        private const string FILE_NAME = "update.ini";

        private INIParser m_ini = null;

        private INIParser Ini
        {
            get
            {
                if (m_ini == null)
                    Open();
                return m_ini;
            }
        }

        /// <summary>
        /// Loads the settings file anew.
        /// </summary>
        public bool Open()
        {
            INIParser ini = new INIParser();
            ini.Open(Api.GetWorkDir() + FILE_NAME);
            m_ini = ini;
            return true;
        }

        public string GetString(string section, string key, string def)
        {
            return Ini.ReadValue(section, key, def);
        }

        public int GetInt(string section, string key, int def)
        {
            int value;
            return int.TryParse(GetString(section, key, null), out value) ? value : def;
        }

        public void SetString(string section, string key, string value)
        {
            lock (this)
            {
                Ini.WriteValue(section, key, value);
            }
        }

        public void SetInt(string section, string key, int value)
        {
            SetString(section, key, value.ToString());
        }
    }
}
