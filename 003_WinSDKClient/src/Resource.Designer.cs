using System.Drawing;
using System.Globalization;
using System.Resources;

namespace WinSDK_Client
{
    /// <summary>
    /// The project's images (Resource.resx), read by name.
    /// </summary>
    internal class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("WinSDK_Client.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>Drop-down arrow.</summary>
        internal static Bitmap xiala
        {
            get { return (Bitmap)ResourceManager.GetObject("xiala", Culture); }
        }

        /// <summary>Up arrow.</summary>
        internal static Bitmap tongyong_shangla
        {
            get { return (Bitmap)ResourceManager.GetObject("tongyong_shangla", Culture); }
        }

        /// <summary>Float ball icon.</summary>
        internal static Bitmap Show
        {
            get { return (Bitmap)ResourceManager.GetObject("Show", Culture); }
        }

        /// <summary>Loading animation.</summary>
        internal static Bitmap Loading
        {
            get { return (Bitmap)ResourceManager.GetObject("Loading", Culture); }
        }
    }
}
