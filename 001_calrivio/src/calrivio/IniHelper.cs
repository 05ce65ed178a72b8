namespace calrivio
{
    /// <summary>
    /// Small values kept between runs by key, as a player-preferences store: the [PlayerPrefs]
    /// section of playerprefs.ini in the work directory.
    /// </summary>
    public static class IniHelper
    {
        private const string FILE_NAME = "playerprefs.ini";
        private const string SECTION = "PlayerPrefs";

        private static INIParser Open()
        {
            INIParser ini = new INIParser();
            ini.Open(Api.GetWorkDir() + FILE_NAME);
            return ini;
        }

        public static int PlayerPrefGetInt(string key, int def = 0)
        {
            int value;
            return int.TryParse(PlayerPrefGetString(key, null), out value) ? value : def;
        }

        public static void PlayerPrefSetInt(string key, int value)
        {
            lock (typeof(IniHelper))
            {
                Open().WriteValue(SECTION, key, value.ToString());
            }
        }

        public static string PlayerPrefGetString(string key, string def)
        {
            return Open().ReadValue(SECTION, key, def);
        }
    }
}
