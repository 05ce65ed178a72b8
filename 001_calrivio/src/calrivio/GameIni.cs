namespace calrivio
{
    /// <summary>
    /// The game's persistent settings, kept in game.ini in the work directory. Keys without a
    /// section belong to [Game]; setconfig commands may write any section.
    /// </summary>
    public class GameIni : Singleton<GameIni>
    {
        private const string FILE_NAME = "game.ini";
        private const string SECTION = "Game";

        /// <summary>
        /// The game's application identifier (package name); the host sets it.
        /// </summary>
        public static string ApplicationIdentier = string.Empty;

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

        public string GetString(string key, string def)
        {
            return Ini.ReadValue(SECTION, key, def);
        }

        public int GetInt(string key, int def)
        {
            int value;
            return int.TryParse(GetString(key, null), out value) ? value : def;
        }

        public void SetString(string key, string value)
        {
            SetString(SECTION, key, value);
        }

        public void SetString(string section, string key, string value)
        {
            lock (this)
            {
                Ini.WriteValue(section, key, value);
            }
        }

        public void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
    }
}
