/*
 * Controls the background: it cross-fades a new sprite over the old one with two SpriteRenderers,
 * and it animates the colour, opacity and trigger of the SPFXInstance found under GBColorObject.
 * Each public starter stops the coroutine of the same name before starting it again, so a repeated
 * call restarts the animation instead of running two at once. The coroutines that need the
 * SPFXInstance check for it once per frame until one exists, so calls made before the effect is
 * spawned still take effect later.
 */
using UnityEngine;
using System.Collections;
using SPFX;

/// <summary>
/// 背景変更スクリプト.
/// </summary>
public class BGChanger:MonoBehaviour
{
    /// <summary>
    /// Bundles the target alpha and duration into one value, because StartCoroutine by name passes
    /// a single argument.
    /// </summary>
    struct LegendFadeConf
    {
        public float ToAlpha;
        public Color ToColor;
        public float TimeOut;
    }
    /// <summary>
    /// Reference frame size in units. Its height-to-width ratio, 1136/640, equals the 1.775 used in
    /// Change.
    /// </summary>
    private const float width = 640;
    private const float height = 1136;
    [SerializeField]
    private SpriteRenderer TopSpriteRenderer;
    [SerializeField]
    private SpriteRenderer BackSpriteRenderer;
    [SerializeField]
    private GameObject GBColorObject;
    [SerializeField]
    private MeshRenderer BGEffectMaterial;


    /// <summary>
    /// 背景の更新依頼.
    /// </summary>
    /// <param name="bg">Bg.</param>
    public void ChangeGB(Sprite bg)
    {
        // Stopping by name only affects coroutines started by name, which is why both calls use
        // the string form.
        StopCoroutine ("Change");
        StartCoroutine ("Change", bg);
    }

    public Sprite GetNowBG(){
        return BackSpriteRenderer.sprite;
    }
    public SPFXInstance GetBGEffect(){
        return GBColorObject.GetComponentInChildren<SPFXInstance> ();
    }


    private IEnumerator Change(Sprite bgSprite){
        var bgColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
        //古い画像をアルファブレンディングして次の背景を表示
        TopSpriteRenderer.color = Color.white;
        BackSpriteRenderer.color = Color.white;

        // The texture is measured as height over width, the same way as the 1.775 reference.
        float aspect = ((float)bgSprite.texture.height / bgSprite.texture.width);
        float bgAcpect = 1.775f;
        // The top renderer keeps the outgoing image's scale, so the old picture does not resize
        // while it fades.
        TopSpriteRenderer.transform.localScale = BackSpriteRenderer.transform.localScale;
        // A texture wider than the frame is scaled to fill the height: for 1280x720, aspect is
        // 0.5625 and the scale is 1136/720 ≈ 1.58. A taller texture is scaled to fill the width:
        // for 640x1280 the scale is 640/640 = 1.
        if(bgAcpect > aspect){
            float bgScale = height / bgSprite.texture.height;
            Debug.Log (bgScale);
            BackSpriteRenderer.transform.localScale = bgScale * Vector3.one;
        }else{
            float bgScale = width / bgSprite.texture.width;
            Debug.Log (bgScale);
            BackSpriteRenderer.transform.localScale = bgScale * Vector3.one;

        }
        // The old sprite moves to the top layer and the new one goes behind it, so fading the top
        // layer reveals the new background.
        TopSpriteRenderer.sprite = BackSpriteRenderer.sprite;
        TopSpriteRenderer.gameObject.SetActive (true);
        BackSpriteRenderer.sprite = bgSprite;
        BackSpriteRenderer.color = Color.white;

        yield return 0;
            float time = 0;
            float timeout = 1;
            while(time < timeout){
                time += Time.deltaTime;
                time = Mathf.Clamp (time, 0f, timeout);
                // Alpha runs from 1 to 0 over one second. The clamp makes the last step land
                // exactly at 0.
                float percent = 1 - time/timeout;
                bgColor.a = percent;
                TopSpriteRenderer.color = bgColor;
                yield return 0;
            }
            TopSpriteRenderer.gameObject.SetActive (true);
        BackSpriteRenderer.color = Color.white;

        yield return 0;
    }
    public void ChangeColor(Color color){
        StopCoroutine ("colorChangeEnumerator");
        StartCoroutine ("colorChangeEnumerator", color);
    }
    IEnumerator colorChangeEnumerator(Color color){
        SPFXInstance spfx = null;
        do{
            spfx = GBColorObject.GetComponentInChildren<SPFXInstance> ();
            yield return 0;
        }while(spfx == null);

        Color startColor = spfx.Color;
        float time = 0;
        float timeout = 1;
        // The colour difference is added in proportion to elapsed time, giving a linear blend from
        // the current colour to the target.
        Color wa = color - startColor;
        yield return 0;
        while(time < timeout){
            time = Mathf.Clamp (time + Time.deltaTime, 0f, timeout);
            spfx.Color = startColor + wa * (time/timeout);
            yield return 0;
        }
        // Sets the exact target after the loop, in case the last blend step fell short of it.
        spfx.Color = color;
        yield return 0;
    }
    /// <summary>
    /// With the default timeout of 0 the loop never runs, and opacity is set straight to the target
    /// once the effect is found.
    /// </summary>
    public void SetPower(float power, float timeout = 0.0f){
        StopCoroutine ("BGColorOpacityAnim");
        StartCoroutine ("BGColorOpacityAnim", new LegendFadeConf{ TimeOut = timeout, ToAlpha = power });
    }
    IEnumerator BGColorOpacityAnim(LegendFadeConf conf){
        SPFXInstance spfx = null;
        do{
            spfx = GBColorObject.GetComponentInChildren<SPFXInstance> ();
            yield return 0;
        }while(spfx == null);

        float startColor = spfx.Opacity;
        float time = 0;
        float timeout = conf.TimeOut;
        float wa = conf.ToAlpha - startColor;
        yield return 0;
        while(time < timeout){
            time = Mathf.Clamp (time + Time.deltaTime, 0f, timeout);
            spfx.Opacity = startColor + wa * (time/timeout);
            yield return 0;
        }
        spfx.Opacity = conf.ToAlpha;
        yield return 0;
    }
    public Color GetEffectColor(){
        return GBColorObject.GetComponentInChildren<SPFXInstance> ().Color;
    }

    public void SetShader(Shader shader){
        BGEffectMaterial.material.shader = shader;
    }

    public void SetBGEffectColor(Color color){
        BGEffectMaterial.material.SetColor ("_Color", color);
    }
    public Color GetBGEffectColor(){
        return BGEffectMaterial.material.GetColor ("_Color");
    }

    /// <summary>
    /// Passing -1, the default, sends trigger value 13.
    /// </summary>
    public void SetLegendFade(int elenent = -1){
        if (elenent == -1) {
            elenent = 13;
        }
        StopCoroutine ("setLegendFade");
        StartCoroutine ("setLegendFade", elenent);
    }
    IEnumerator setLegendFade(int elenent){
        SPFXInstance bgFade = null;

        do{
            // The first yield comes before the lookup, so the trigger fires one frame after the
            // call at the earliest.
            yield return 0;
            bgFade = GetBGEffect();
        }while(bgFade == null);
        bgFade.KickTrigger (elenent);
    }
}
