/*
 * Hooks the asset lookup of Utage's custom load manager so that every texture asset is built as an
 * AssetBundleAssetFile.
 */
using UnityEngine;
using Revolve.Utility.Resource;
using Utage;

namespace Utage
{
    /// <summary>
    /// アセットバンドルからの参照のサンプル
    /// </summary>
    public class AssetBundleForUtage : MonoBehaviour
    {
        /// <summary>
        /// Only lookups made after this Awake go through FindAsset.
        /// </summary>
        private void Awake()
        {
            // カスタムのファイルロードを登録
            AssetFileManager.GetCustomLoadManager().OnFindAsset += FindAsset;
        }

        private void FindAsset(string filePath, AssetFileManagerSettings settings, StringGridRow rowData, ref AssetFile asset)
        {
            // テクスチャはアセットバンドルから参照するように変更
            AssetFileSetting setting = settings.FindSettingFromPath(filePath);
            // Other file types leave asset as it was.
            if (setting.FileType == AssetFileType.Texture)
            {
                asset = new AssetBundleAssetFile(filePath, setting, rowData);
            }
        }
    }
}
