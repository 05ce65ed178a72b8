/*
 * Holds public fields for one parsed result, namely two flags, a list of strings and an index, and
 * starts with ThereIs false.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
  public class SwitchResult
  {
    public bool ThereIs;
    public bool WithMinus;
    public ArrayList PostStrings = new ArrayList();
    public int PostCharIndex;
    public SwitchResult()
    {
      ThereIs = false;
    }
  }
}
