/*
 * Caches sprites and textures by their Resources path in two dictionaries on a single
 * MonoBehaviour instance, and unloads every pooled asset when that instance is destroyed.
 * AddSprite and AddTexture are coroutines that load asynchronously only for paths not yet cached.
 * They must be run, for example with StartCoroutine, and complete before GetSprite can find the
 * entry. GetSprite returns null with a warning for unknown paths, while GetTexture falls back to a
 * synchronous load and caches the result. The Direct methods insert assets that are already
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;

/// <summary>
/// イメージ管理.
/// 読み込んだsprite、textureをプールする.
/// </summary>
public class ImagePool : SingletonMonoBehaviour<ImagePool> {
	//デバッグ用
	public List<string> SpriteKeyList{ get{ return imagePoolData.Select((x) => x.Key).ToList(); } }
	public List<string> TextureKeyList{ get{ return texturePoolData.Select((x) => x.Key).ToList(); } }

	/// <summary>
	/// image用ディクショナリFile名:image
	/// </summary>
	private Dictionary<string,Sprite> imagePoolData = new Dictionary<string,Sprite>();
	/// <summary>
	/// テクスチャ用Dictionary
	/// </summary>
	private Dictionary<string,Texture2D> texturePoolData = new Dictionary<string, Texture2D>();

    public void AddSpriteDirect(string path, Sprite sprite)
    {
        // Dictionary.Add throws ArgumentException if the path is already pooled, unlike AddSprite,
        // which skips cached paths.
        imagePoolData.Add(path, sprite);
    }

    public void AddTextureDirect(string path, Texture2D texture)
    {
        texturePoolData.Add(path, texture);
    }

	/// <summary>
	/// Resourceフォルダから読み込み、プールする.
	/// </summary>
	/// <param name="path">Resourcesフォルダからの相対パス</param>
	public IEnumerator AddSprite(string path){
		//プールされていなかったら
		if(! imagePoolData.ContainsKey(path)){
			ResourceRequest res = Resources.LoadAsync<Sprite>(path);
			yield return res;
			// The result is stored even if the load found nothing, so a missing resource is pooled
			// as null.
			imagePoolData.Add( path, (Sprite)res.asset);
		}
		// This extra yield adds one more frame step, even when the path was already cached.
		yield return 0;
	}

	/// <summary>
	/// プールから取り出す.
	/// GetSprite.textureで取得できる.
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="path">Path.</param>
	public Sprite GetSprite(string path){
		//プールされていたら
		if(imagePoolData.ContainsKey(path)){
			return imagePoolData[path];
		}
		Debug.LogWarning("Not Image:"+path);
		return null;
	}

	/// <summary>
	/// Resourcesフォルダから読み込み、プールする.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="path">File path.</param>
	public IEnumerator AddTexture(string path){
		//プールされていなかったら
		if(!texturePoolData.ContainsKey(path)){
			ResourceRequest res = Resources.LoadAsync<Texture2D>(path);
			yield return res;
			texturePoolData.Add(path,(Texture2D)res.asset);
		}
		yield return 0;
	}


	/// <summary>
	/// プールから取り出す.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="path">Path.</param>
	public Texture2D GetTexture(string path){
		try{
            // A missing key throws KeyNotFoundException, which the catch turns into a synchronous
            // load and a cache insert.
            return texturePoolData[path];
		}catch{
            Debug.LogError("Not Pooled Texture => " + path);

            var loadTexture = Resources.Load<Texture2D>(path);
            texturePoolData.Add(path, loadTexture);
		}
        return texturePoolData[path];
	}
	/// <summary>
	/// 破棄時にプールしたアセットをアンロードする.
	/// </summary>
	void OnDestroy(){
		// Every pooled asset is unloaded before the dictionaries are cleared, including those
		// added through the Direct methods.
		foreach (var item in imagePoolData){
			Resources.UnloadAsset (item.Value);
		}
		imagePoolData.Clear();

		foreach (var item in texturePoolData) {
			Resources.UnloadAsset (item.Value);
		}
		texturePoolData.Clear ();
	}

}
