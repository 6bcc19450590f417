/*
 * Lazily copies the serialized material and blits each rendered camera image through the copy
 * rather than the shared asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class PostTest : MonoBehaviour
{
    [SerializeField]
    private Material mat;
    private Material useMaterial = null;
    public Material PostMaterial
    {
        get { return useMaterial ?? (useMaterial = new Material(mat)); }
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, this.PostMaterial);
    }


}
