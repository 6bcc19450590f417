/*
 * Drives a field effect's materials from fields that can be edited in the inspector. Update
 * ping-pongs a timer between 0 and timeOut and maps it into EdgeColor's alpha. Start subscribes to
 * per-frame streams that, through DistinctUntilChanged, react only when a shader pattern, color or
 * flip choice changes, by swapping preloaded shaders, writing colors, reapplying textures or
 * switching the visible root object. Awake must run first so that the shaders are loaded and the
 * initial flip roots are shown.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Linq;
using Assets;

public class FieldEffectController : MonoBehaviour
{
    /// <summary>
    /// The position of each value is its index into preloadShaders, which Awake fills in enum-name
    /// order; the values also key shadaDatas.
    /// </summary>
    public enum ShaderPattern
    {
        AlphaBlend,
        Additive,
        Multiply,
    }
    /// <summary>
    /// Each value is an index into FieldRootObjects and ShadowRootObjects, which therefore need at
    /// least three entries.
    /// </summary>
    public enum FlipTypeEnum
    {
        Horizontal,
        Vertical,
        Thatway,
    }
    [SerializeField]
    private Material[] FieldMaterial;
    [SerializeField]
    private Material FieldShadowMaterial;

    [SerializeField]
    public UnityEngine.GameObject FieldShadow;

    [SerializeField]
    public float MinFieldAlpha;
    [SerializeField]
    public float MaxFieldAlpha;
    [SerializeField]
    [Range(0.0001f, 10)]
    public float timeOut;
    public int FiledType;
    public int FiledShadowType;
    public Texture2D[] FiledTextures;
    public string[] FiledTextureName;

    [HideInInspector]
    public string[] ShaderPatternStrings = new string[]
    {
        "アルファブレンド(透過追加)",
        "加算(より暗く)",
        "乗算(より暗く)",
    };
    class ShaderData
    {
        public string ColorName;
        public string TextureName;
    }
    /// <summary>
    /// Shader property names for each pattern; Multiply's empty ColorName makes the color
    /// subscriptions skip SetColor for that pattern.
    /// </summary>
    private Dictionary<ShaderPattern, ShaderData> shadaDatas = new Dictionary<ShaderPattern, ShaderData>
    {
        {ShaderPattern.AlphaBlend, new ShaderData { ColorName = "_Color", TextureName = "_MainTex" } },
        {ShaderPattern.Additive , new ShaderData { ColorName = "_TintColor", TextureName = "_MainTex" }},
        {ShaderPattern.Multiply , new ShaderData { ColorName = "", TextureName = "_MainTex" }},
    };

    float time; // 0 ~ timeOut
    public ShaderPattern EdgeShaderPattern;
    public ShaderPattern ShadowShaderPattern;

    [HideInInspector]
    public string[] FlipTypeStrings = new string[]
    {
        "水平",
        "垂直",
        "移動",
    };
    public FlipTypeEnum FieldFlipPattern;
    public FlipTypeEnum ShadowFlipPattern;

    [SerializeField]
    public GameObject[] FieldRootObjects;
    [SerializeField]
    public GameObject[] ShadowRootObjects;

    [SerializeField]
    string colorName = "_MainColor";
    [SerializeField]
    string textureName = "_MainTex";
    [SerializeField]
    string shadowtextureName = "_MainTex";

    /// <summary>
    /// Direction of the timer: +1 counts up, -1 counts down.
    /// </summary>
    float vec = 1.0f;
    public Color EdgeColor = Color.white;
    public Color ShadowColor = Color.white;

    List<Shader> preloadShaders = new List<Shader>();

    void Awake()
    {
        {
            // シェーダーをプリロードしておく(ラグが出るため)
            var enumNames = Enum.GetNames(typeof(ShaderPattern));
            foreach (var name in enumNames)
            {
                // Each pattern needs a material named after it under a Material folder in
                // Resources; only its shader is kept.
                preloadShaders.Add(Resources.Load<Material>(String.Format("Material/{0}", name)).shader);
            }
        }
        // Applying the flip patterns here makes the right roots visible before Start's
        // subscriptions take over.
        ChangeFieldFlipPattern(FieldFlipPattern);
        ChangeShadowFlipPattern(ShadowFlipPattern);
    }
    void Start()
    {
        // フィールドエッジ部
        this.UpdateAsObservable()
            .Select(_ => EdgeShaderPattern)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                // The first Update emits the current pattern, so the shader is assigned once at
                // start and afterwards only when the pattern changes.
                var shader = preloadShaders[(int)x];
                foreach (var mat in FieldMaterial)
                {
                    mat.shader = shader;
                }
                //マテリアルにシェーダを指定すると
                //マテリアルに設定してあるネームが飛ぶので
                //再度設定する
                SetFieldType(FiledType);
            });

        // フィールドの影用
        this.UpdateAsObservable()
            .Select(_ => ShadowShaderPattern)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                var shader = preloadShaders[(int)x];
                FieldShadowMaterial.shader = shader;
                //マテリアルにシェーダを指定すると
                //マテリアルに設定してあるネームが飛ぶので
                //再度設定する
                SetShadowFieldType(FiledShadowType);
            });


        // フィールドエッジ色透過度
        this.UpdateAsObservable()
            .Select(_ => EdgeColor)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                // Update rewrites EdgeColor's alpha each frame, so this usually fires every frame;
                // the property name follows the current edge pattern.
                var shaderData = shadaDatas[EdgeShaderPattern];
                if (!String.IsNullOrEmpty(shaderData.ColorName))
                {
                    foreach (var mat in FieldMaterial)
                    {
                        mat.SetColor(shaderData.ColorName, x);
                    }
                }
            });

        // フィールドの影色透過度
        this.UpdateAsObservable()
            .Select(_ => ShadowColor)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                var shaderData = shadaDatas[ShadowShaderPattern];
                if (!String.IsNullOrEmpty(shaderData.ColorName))
                {
                    FieldShadowMaterial.SetColor(shaderData.ColorName, x);
                }
            });
        SetFieldType(FiledType);
        SetShadowFieldType(FiledShadowType);

        // フィールドの反転
        this.UpdateAsObservable()
            .Select(_ => FieldFlipPattern)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                ChangeFieldFlipPattern(x);
            });

        // フィールドの影の反転
        this.UpdateAsObservable()
            .Select(_ => ShadowFlipPattern)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                ChangeShadowFlipPattern(x);
            });
    }

    void Update()
    {
        // Example with timeOut 2: time climbs to 2, is clamped there and starts falling, then
        // drops below 0, is clamped to 0 and climbs again.
        time += Time.deltaTime * vec;
        if (time < 0)
        {
            time = 0;
            vec = 1;
        }
        else if (time >= timeOut)
        {
            time = timeOut;
            vec = -1;
        }
        
        var a = time / timeOut;
        var diff = MaxFieldAlpha - MinFieldAlpha;
        // With MinFieldAlpha 0.2, MaxFieldAlpha 0.8 and a ratio of 0.5, alpha becomes 0.5; the
        // inspector range keeps timeOut above zero for the division.
        EdgeColor.a = MinFieldAlpha + (a * diff);
    }
    /// <summary>
    /// 陣地の模様を変えるやつ
    /// </summary>
    public void SetFieldType(int id)
    {
        var shaderData = shadaDatas[EdgeShaderPattern];
        // Only FieldMaterial[0] receives the texture, and id must be a valid index into
        // FiledTextures.
        FieldMaterial[0].SetTexture(shaderData.TextureName, FiledTextures[id]);
        FiledType = id;
    }

    public void SetShadowFieldType(int id)
    {
        var shaderData = shadaDatas[ShadowShaderPattern];
        // The shadow draws from the same texture array as the edge.
        FieldShadowMaterial.SetTexture(shaderData.TextureName, FiledTextures[id]);
        FiledShadowType = id;
    }

    private void ChangeFieldFlipPattern(FlipTypeEnum flip)
    {
        // All roots are hidden first so that only the one indexed by the flip value stays active.
        foreach (var go in FieldRootObjects)
        {
            go.SetActive(false);
        }
        FieldRootObjects[(int)flip].SetActive(true);
    }

    private void ChangeShadowFlipPattern(FlipTypeEnum flip)
    {
        foreach (var go in ShadowRootObjects)
        {
            go.SetActive(false);
        }
        ShadowRootObjects[(int)flip].SetActive(true);
    }
}
