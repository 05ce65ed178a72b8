namespace calrivio
{
    /// <summary>
    /// The game's build settings that the update engine checks.
    /// </summary>
    public static class GameConfig
    {
        /// <summary>
        /// The client's own version as a number; the host sets it. An install that recorded a
        /// higher one (Last/DllVer in update.ini) counts as damaged.
        /// </summary>
        public static string Ver = string.Empty;
    }
}
