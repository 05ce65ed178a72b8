/*
 * Holds only a log tag constant and has no behavior of its own.
 */
using System;

namespace WinSDK.Client
{
    public class AlipayAuthManagerImpl
    {

        public const String TAG = "AlipayAuthManager";

    }
}
