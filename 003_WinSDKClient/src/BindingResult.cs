/*
 * Result subtype that adds nothing beyond an empty constructor.
 */
using WinSDK.Common.Def.Params;

namespace WinSDK.Client
{
    public class BindingResult : Result
    {
        public BindingResult()
        {

        }
    }
}
