namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Scanning filters support filtering names.
	/// </summary>
	public interface IScanFilter
	{
        /// <summary>
        /// Returns true when the given name passes this filter.
        /// </summary>
        bool IsMatch(string name);
	}
}
