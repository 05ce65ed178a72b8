/*
 * A name key built from three hashes of the same string, computed with seeds 0, 1 and 2. Two keys
 * are equal only when all three parts match. Ordering compares name, then name1, then name2, like
 * comparing the digits of a three-digit number.
 */
using calrivio.Common;
using calrivio.FileSystem;

namespace calrivio.Common
{
    public struct PkgHashKey
    {
        public uint name;
        public uint name1;
        public uint name2;

        public PkgHashKey(string str)
        {
            name = StringHash.hashString(str, 0);
            name1 = StringHash.hashString(str, 1);
            name2 = StringHash.hashString(str, 2);
        }

        public static bool operator == (PkgHashKey lhs, PkgHashKey rhs)
        {
            return lhs.name == rhs.name && lhs.name1 == rhs.name1 && lhs.name2 == rhs.name2;
        }

        public static bool operator != (PkgHashKey lhs, PkgHashKey rhs)
        {
            return !(lhs == rhs);
        }

        public static bool operator > (PkgHashKey lhs, PkgHashKey rhs)
        {
            // Defined from == and <, so equal keys are neither greater nor less.
            return lhs != rhs && !(lhs < rhs);
        }

        public static bool operator < (PkgHashKey lhs, PkgHashKey rhs)
        {
            if (lhs.name == rhs.name)
            {
                if (lhs.name1 == rhs.name1)
                {
                    if (lhs.name2 == rhs.name2)
                    {
                        // Reached only for equal keys: a warning is logged and false is returned.
                        Help_Update.WarningLn("tagPkgHashKey::operator < () error, name2==rhs.name2");
                        return false;
                    }
                    return (lhs.name2 < rhs.name2);
                }
                return (lhs.name1 < rhs.name1);
            }
            return (lhs.name < rhs.name);
        }
    }
}
