/*
 * Contract for an object that writes its coder properties to an output stream.
 */
using System.IO;
namespace SevenZip
{
	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(System.IO.Stream outStream);
	}

}
