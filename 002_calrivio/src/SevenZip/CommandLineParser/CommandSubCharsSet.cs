/*
 * Pairs a string of characters with a flag; they start empty and false.
 */
namespace SevenZip.CommandLineParser
{
  internal class CommandSubCharsSet
  {
    public string Chars = "";
    public bool EmptyAllowed = false;
  }
}
