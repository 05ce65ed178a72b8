
/*
 * Declares a class that holds only a tag constant and an empty constructor.
 */
namespace WinSDK.Client
{
    public class PropertiesManagerImpl
    {
        public const string TAG = "PropertiesManager";

        public PropertiesManagerImpl()
        {

        }

    }
}
