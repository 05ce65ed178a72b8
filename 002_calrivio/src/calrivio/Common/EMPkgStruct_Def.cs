/*
 * Fixed strings for package tables and block data, along with the package id, the version text and
 * the list-file entry name.
 */
namespace calrivio.Common
{
    public struct EMPkgStruct_Def
    {
        public static readonly string KEY_BLOCK_TABLE = "BLOCK_TABLE";
        public static readonly string KEY_HASH_TABLE = "HASH_TABLE";
        public static readonly string KEY_BLOCK_INFO = "BLOCK_INFO";
        /// <summary>
        /// Hashed with seed 3 to form the block decrypt key in CAsyncEncodeFileStream.
        /// </summary>
        public static readonly string KEY_BLOCK_BUFFER = "BLOCK_BUFFER";
        public static readonly string PKG_ID = "MPK\x1A";
        public static readonly string PKG_VER = "2000";
        public static readonly string PKG_LIST_FILE_NAME = "(listfile)";
    }
}
