namespace calrivio
{
    /// <summary>
    /// Settings kept by section in an ini file in the work directory, loaded on first use.
    /// </summary>
    public class CIniStore<T> : Singleton<T> where T : new()
    {
        private readonly string m_fileName;
        private INIParser m_ini = null;

        protected CIniStore(string fileName)
        {
            m_fileName = fileName;
        }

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
            ini.Open(Api.GetWorkDir() + m_fileName);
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

    /// <summary>
    /// The game's persistent settings, kept in game.ini in the work directory. Keys without a
    /// section belong to [Game]; setconfig commands may write any section.
    /// </summary>
    public class GameIni : CIniStore<GameIni>
    {
        private const string SECTION = "Game";

        /// <summary>
        /// The game's application identifier (package name); the host sets it.
        /// </summary>
        public static string ApplicationIdentier = string.Empty;

        public GameIni() : base("game.ini")
        {
        }

        public string GetString(string key, string def)
        {
            return GetString(SECTION, key, def);
        }

        public int GetInt(string key, int def)
        {
            return GetInt(SECTION, key, def);
        }

        public void SetString(string key, string value)
        {
            SetString(SECTION, key, value);
        }

        public void SetInt(string key, int value)
        {
            SetInt(SECTION, key, value);
        }
    }
}
