using System;

namespace WinSDK.Client
{
    /// <summary>
    /// Only the TAG is declared here.
    /// </summary>
    public class FloatBallMangerImpl
    {

        public const String TAG = "FloatBallManger";

    }
}
