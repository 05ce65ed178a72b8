namespace calrivio.FileSystem
{
    /// <summary>
    /// calrivio.CFile as the file system's streams name it.
    /// </summary>
    public class CFile : calrivio.CFile
    {
    }
}
