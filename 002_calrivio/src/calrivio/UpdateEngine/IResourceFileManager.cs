/*
 * Contract for a record of asset bundle entries: added as AssetBundleListInfo, removed by int id,
 * fetched by string path, written by WriteBin.
 */
namespace calrivio.UpdateEngine
{
    public interface IResourceFileManager
    {
        bool Create();
        bool WriteBin();
        bool AddData(AssetBundleListInfo info);
        bool RemoveData(int nID);
        AssetBundleListInfo GetData(string szPath);

        /// <summary>
        /// 设置下载完成
        /// </summary>
        void SetDownloadFinish(string szPath);

        /// <summary>
        /// 获得下载完成的个数
        /// </summary>
        int GetDownloadFinish();
    }
}
