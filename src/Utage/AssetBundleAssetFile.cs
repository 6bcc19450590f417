/*
 * Loads textures for Utage asset files from asset bundles. The constructor reads the script row
 * and picks one of three kinds: a character image built from a character id and a
 * costume_expression pattern, a background, or any other texture, which is loaded as a cut-in.
 * CoLoadAsync then fetches the texture for that kind and marks the file loaded in its callback.
 * After that, GetSprite wraps the texture in a sprite.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using Utage;
using Revolve.Utility.Resource;

namespace Utage
{
    /// <summary>
    /// アセットバンドルからロードするアダプタ
    /// </summary>
    public class AssetBundleAssetFile : AssetFileBase
    {
        /// <summary> アセットバンドルのやつ </summary>
        public StaticAsset Asset { get; protected set; }

        /// <summary>
        /// Set once in the constructor; it decides which loader CoLoadAsync calls.
        /// </summary>
        TextureType textureType;
        public enum TextureType
        {
            Partner,
            Bg,
            Sprite,
        }

        string partnerId = string.Empty;
        string patternId = string.Empty;
        string labelName = string.Empty;
        string fileName = string.Empty;

        public AssetBundleAssetFile(string filePath, AssetFileSetting setting, StringGridRow rowData)
            : base(filePath, setting, rowData)
        {

            // Rows on the Character sheet are character images; rows on any other sheet are
            // classed by their Type column.
            switch (rowData.Grid.SheetName)
            {
                case "Character":// キャラクター
                    textureType = TextureType.Partner;
                    partnerId = AdvParser.ParseCellOptional<string>(rowData, AdvColumnName.CharacterName, string.Empty);
                    {// 上の行を参照する
                        int num = 1;
                        // A blank name means the row continues the character above it, so earlier
                        // rows are read until one has a name; this relies on such a row existing.
                        while (string.IsNullOrEmpty(partnerId))
                        {
                            StringGridRow upper = rowData.Grid.Rows[rowData.RowIndex - num];
                            partnerId = AdvParser.ParseCellOptional<string>(upper, AdvColumnName.CharacterName, string.Empty);
                            ++num;
                        }
                    }
                    // Defaults to costume 001 and expression 001.
                    patternId = AdvParser.ParseCellOptional<string>(rowData, AdvColumnName.Pattern, "001_001");
                    break;
                default:// テクスチャ
                    {
                        var type = AdvParser.ParseCellOptional<string>(rowData, AdvColumnName.Type, "Sprite");
                        switch (type)
                        {
                            // 背景
                            case "Bg":
                                textureType = TextureType.Bg;
                                break;
                            // スプライト
                            default:
                                textureType = TextureType.Sprite;
                                break;
                        }
                    }
                    break;
            }

            labelName = AdvParser.ParseCellOptional<string>(rowData, AdvColumnName.Label, string.Empty);
            fileName = AdvParser.ParseCellOptional<string>(rowData, AdvColumnName.FileName, string.Empty);
            SubFiles = new Dictionary<string, AssetFile>();
        }

        public override IEnumerator CoLoadAsync(float timeOutDownload)
        {

            switch (textureType)
            {
                case TextureType.Partner:
                    // キャラ
                    var temp = patternId.Split('_');
                    var costumeId = string.IsNullOrEmpty(temp[0]) ? "001" : temp[0];
                    var expressIdStr = (temp.Length < 2 || string.IsNullOrEmpty(temp[1])) ? "001" : temp[1];
                    // The expression part must be numeric, or int.Parse throws.
                    int expressId = int.Parse(expressIdStr);
                    Debug.Log(string.Format("{0}_{1}_{2:D3}_f", partnerId, costumeId, expressId));
                    // The callback both stores the texture and marks the file loaded.
                    yield return AssetBundleHelper.Partner.LoadFullImage(partnerId, costumeId, expressId, (Texture2D tex) => { Texture = tex; IsLoadEndOriginal = true; });
                    break;
                case TextureType.Bg:
                    // 背景
                    Debug.Log(fileName);
                    // Bundle paths are looked up without the file extension.
                    yield return AssetBundleHelper.Adv.LoadBg(GetPathWithoutExtension(fileName), (Texture2D tex) => { Texture = tex; IsLoadEndOriginal = true; });
                    break;
                default:
                    // その他のテクスチャ
                    Debug.Log(fileName);
                    yield return AssetBundleHelper.Adv.LoadCutIn(GetPathWithoutExtension(fileName), (Texture2D tex) => { Texture = tex; IsLoadEndOriginal = true; });
                    break;
            }
        }

        public override Sprite GetSprite(GraphicInfo graphic, float pixelsToUnits)
        {
            // Uses the graphic's pivot when graphic info is given.
            if (graphic != null)
            {
                return UtageToolKit.CreateSprite(Texture, pixelsToUnits, graphic.Pivot);
            }
            else
            {
                return UtageToolKit.CreateSprite(Texture, pixelsToUnits);
            }
        }

        public override void Unload()
        {
            // Only the loaded flag is reset; the Texture reference stays set.
            IsLoadEndOriginal = false;
        }

        private string GetPathWithoutExtension(string path)
        {
            string extension = Path.GetExtension(path);
            if (string.IsNullOrEmpty(extension))
            {
                return path;
            }

            // Removes every occurrence of the extension text, so bg/day.png becomes bg/day.
            return path.Replace(extension, string.Empty);
        }
    }
}
