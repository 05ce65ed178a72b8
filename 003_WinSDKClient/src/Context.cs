
/*
 * Empty class; Q1Sdk.getApplicationContext returns a field of this type.
 */
namespace WinSDK.Client
{
    public class Context
    {

    }
}
