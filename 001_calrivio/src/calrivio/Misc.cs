namespace calrivio
{
    /// <summary>
    /// ab列表信息
    /// </summary>
    [System.Serializable]
    public class AssetBundleListInfo : BinDatabase
    {
        /// <summary>
        /// 文件名称的id
        /// </summary>
        public int szName;
        /// <summary>
        /// 文件的哈希值
        /// </summary>
        public string szHash;
        /// <summary>
        /// 文件的名称
        /// </summary>
        public string szMain;
        public byte nEncypted;
        public byte nLocal;
        public byte nExternal;
        /// <summary>
        /// 文件的版本号
        /// </summary>
        public int nVer;
        public byte nSetupType;
    }
    /// <summary>
    /// 映射表的信息
    /// </summary>
    [System.Serializable]
    public class ABMapInfo : BinDatabase
    {
        /// <summary>
        /// dstname 在多包资源存储文件中存储的名称，int
        /// </summary>
        public int dstName;
        /// <summary>
        /// dstname 这个对应的ab文件在多包资源存储文件中的偏移值
        /// </summary>
        public uint offset;
    }

    [System.Serializable]
    public class MicroClientFileInfo : BinDatabase
    {
        public ulong fid;
        /// <summary>
        /// An int size limits a single file to 2,147,483,647 bytes.
        /// </summary>
        public int size;
        public int priority;
        public string hash;
    }
}
