namespace WinSDK.Common
{
    /// <summary>
    /// The game that GlobalGame holds.
    /// </summary>
    public interface IGame
    {
    }
}
