using System.Collections;
using System.Collections.Generic;

namespace calrivio
{
    /// <summary>
    /// The game's resource bookkeeping for the update engine: the asset-bundle list (records of
    /// AssetBundleListInfo by id, kept in Data/2 in the work directory) and the names of the files
    /// the game ships.
    /// </summary>
    public class ResourceConfigManager : Singleton<ResourceConfigManager>
    {
        /// <summary>
        /// The game's script libraries, installed as scripts/{name}.data and loaded as
        /// Managed/{name}.dll; the host fills these lists.
        /// </summary>
        public static string[] m_RequiredDllNames = new string[0];
        /// <summary>
        /// Asset bundles the install package carries, by id.
        /// </summary>
        public static string[] m_AssetFileName = new string[0];
        /// <summary>
        /// Configuration files copied out of the install package on the first run.
        /// </summary>
        public static string[] m_FixedFileName = new string[0];

        private const string ASSET_BUNDLE_LIST = "Data/2";

        private BinParser m_AssetBundleList = null;
        private Dictionary<string, string> m_BlockConfig = new Dictionary<string, string>();
        private bool m_bReloadSucc = false;

        private BinParser AssetBundleList
        {
            get
            {
                if (m_AssetBundleList == null)
                    Init();
                return m_AssetBundleList;
            }
        }

        /// <summary>
        /// Starts an empty asset-bundle list for the work directory; InitMpk loads it.
        /// </summary>
        public void Init()
        {
            m_AssetBundleList = new BinParser(Api.GetWorkDir() + ASSET_BUNDLE_LIST);
        }

        /// <summary>
        /// Loads the asset-bundle list of the installed packages.
        /// </summary>
        public void InitMpk()
        {
            m_bReloadSucc = AssetBundleList.ReadBin();
        }

        public void Release()
        {
            if (m_AssetBundleList != null)
                m_AssetBundleList.Dispose();
            m_AssetBundleList = null;
            m_BlockConfig.Clear();
        }

        public void AddAssetBundleListData(AssetBundleListInfo info)
        {
            AssetBundleList.GetAllData()[info.szName] = info;
        }

        public AssetBundleListInfo GetAssetBundleListData(int nID)
        {
            BinDatabase data;
            return AssetBundleList.GetAllData().TryGetValue(nID, out data) ? data as AssetBundleListInfo : null;
        }

        public void RemoveAssetBundleListData(int nID)
        {
            AssetBundleList.RemoveData(nID);
        }

        public bool WriteAssetBundleListBin()
        {
            return AssetBundleList.WriteBin();
        }

        /// <summary>
        /// Reads the list file again after an install; GetReloadSucc tells whether it read.
        /// </summary>
        public IEnumerator ReloadAssetBundleInfo()
        {
            m_bReloadSucc = false;
            yield return new WaitForOneFrame();
            m_bReloadSucc = AssetBundleList.ReadBin();
        }

        public bool GetReloadSucc()
        {
            return m_bReloadSucc;
        }

        /// <summary>
        /// Block download schemes by name.
        /// </summary>
        public Dictionary<string, string> GetBlockConfig()
        {
            return m_BlockConfig;
        }

        public List<int> GetAssetBundleList()
        {
            return new List<int>(AssetBundleList.GetAllData().Keys);
        }
    }
}
