namespace calrivio
{
    /// <summary>
    /// Base of the records kept in a binary record file.
    /// </summary>
    [System.Serializable]
    public class BinDatabase
    {
    }
}
