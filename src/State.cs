/*
 * Puts a texture from an asset bundle onto this object's material and clears it again. The held
 * bundle handle is the only record of whether it is loaded.
 */
using UniRx;
using UnityEngine;
using Assets.Revolve.Scripts.Utility.Assets;

public class State : UnityEngine.MonoBehaviour
{
    Material material;
    MeshRenderer meshRenderer;
    CacheAssetBundleData assetBundleData;



    public bool IsLoad => assetBundleData != null;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // Reading .material gives this renderer its own material instance, so texture changes
        // affect only this object.
        material = meshRenderer.material;
    }

    public void Load()
    {
        if (assetBundleData == null)
        {
            this.LoadAssetBundleAsObservable("TankAlbedo").Subscribe(x =>
            {
                // Covers Load being called again before the first result arrives: a different
                // bundle that arrives after one is held is disposed instead of replacing it.
                if (assetBundleData == null|| assetBundleData == x)//まだ読み込んでいない
                {
                    assetBundleData = x;
                    var assetBundle = assetBundleData.GetAssetBundle(gameObject);
                    var mainTex = assetBundle.LoadAsset<UnityEngine.Texture2D>("TankAlbedo");
                    material.mainTexture = mainTex;
                }
                else
                {
                    x.Dispose();
                }
            });
        }
        
    }

    public void Remove()
    {
        if (assetBundleData != null)
        {
            material.mainTexture = null;
            assetBundleData.Dispose();
            assetBundleData = null;
        }
    }
}
