namespace calrivio
{
    /// <summary>
    /// The player-preferences file, playerprefs.ini in the work directory.
    /// </summary>
    public class PlayerPrefsIni : CIniStore<PlayerPrefsIni>
    {
        public PlayerPrefsIni() : base("playerprefs.ini")
        {
        }
    }

    /// <summary>
    /// Small values kept between runs by key, as a player-preferences store: the [PlayerPrefs]
    /// section of playerprefs.ini.
    /// </summary>
    public static class IniHelper
    {
        private const string SECTION = "PlayerPrefs";

        public static int PlayerPrefGetInt(string key, int def = 0)
        {
            return Singleton<PlayerPrefsIni>.Instance.GetInt(SECTION, key, def);
        }

        public static void PlayerPrefSetInt(string key, int value)
        {
            Singleton<PlayerPrefsIni>.Instance.SetInt(SECTION, key, value);
        }

        public static string PlayerPrefGetString(string key, string def)
        {
            return Singleton<PlayerPrefsIni>.Instance.GetString(SECTION, key, def);
        }
    }
}
