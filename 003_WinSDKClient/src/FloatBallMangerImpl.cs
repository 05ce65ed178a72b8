/*
 * Implements FloatBallManger with nothing beyond a log tag constant.
 */
using System;

namespace WinSDK.Client
{
    public class FloatBallMangerImpl : FloatBallManger
    {

        public const String TAG = "FloatBallManger";

    }
}
