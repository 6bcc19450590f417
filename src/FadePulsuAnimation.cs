/*
 * Makes a UI Image pulse. In each cycle of animationTime seconds it grows from startScaleSize to
 * endScaleSize times a fixed base size, while its alpha fades from 1 to minAlpha, then it snaps
 * back. The base size is held by a child copy of the image created once in OnEnable, so repeated
 * scaling never compounds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スケールを拡大・点滅させるエフェクト
/// </summary>
public class FadePulsuAnimation : MonoBehaviour
{
    [SerializeField] private float animationTime = 1.5f;
    [SerializeField] private float startScaleSize = 1.0f;
    [SerializeField] private float endScaleSize = 1.5f;
    [SerializeField] private float minAlpha;
    [SerializeField] private Color fadeColor;

    [SerializeField] private bool isChangeColor;

    private float workTime;
    private GameObject origin;
    private Image image;

    private void OnEnable()
    {
        image = GetComponent<Image>();
        // Unless a custom color is set, the fade keeps the image's own RGB.
        if(!isChangeColor) fadeColor = image.color;
        
        // Re-enabling reuses the existing child, so the base size is captured only once.
        if (origin != null) return;
        
        origin = new GameObject(gameObject.name + "_origin");
        origin.transform.SetParent(transform);
        origin.transform.localScale = Vector3.one;
        origin.transform.localPosition = Vector3.zero;
        
        var rectTrans =  origin.AddComponent<RectTransform>();
        rectTrans.sizeDelta = ((RectTransform)transform).sizeDelta;
        var img = origin.AddComponent<Image>();
        img.sprite = image.sprite;
        img.type = image.type;
        img.color = image.color;
    }

    private void Update()
    {
        workTime += Time.deltaTime;

        // The ratio is taken before the reset, so on the frame that wraps it reaches 1 or more.
        // Lerp clamps it: 1.6 of 1.5 seconds gives the full end size and minAlpha.
        var workSize = workTime / animationTime;
        if (animationTime <= workTime)
        {
            workTime = 0.0f;
        }

        // 拡大
        var scaleSize = Mathf.Lerp(startScaleSize, endScaleSize, workSize);
        ((RectTransform) transform).sizeDelta = new Vector2(
            (((RectTransform) origin.transform).sizeDelta.x * scaleSize),
            (((RectTransform) origin.transform).sizeDelta.y * scaleSize));

        //透明度
        var alpha = Mathf.Lerp(1, minAlpha, workSize);
        image.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
    }
}
