using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スケール制御
/// </summary>
[RequireComponent(typeof(Image))]
public class AlphaScaleImage : MonoBehaviour
{
    /// <summary>
    /// 初期スケール
    /// </summary>
    public Vector3 initScale;

    /// <summary>
    /// 終了スケール
    /// </summary>
    public Vector3 endScale;

    /// <summary>
    /// 初期カラー
    /// </summary>
    public Color initColor;

    /// <summary>
    /// 終了カラー
    /// </summary>
    public Color endColor;

    /// <summary>
    /// 作業時間
    /// </summary>
    private float workTime;

    /// <summary>
    /// 時間スパン
    /// </summary>
    public float timeSpan = 0.5f;

    /// <summary>
    /// ループフラグ
    /// </summary>
    public bool isLoop = false;

    /// <summary>
    /// Image
    /// </summary>
    private Image _image;

    /// <summary>
    /// 子供のイメージ
    /// </summary>
    private Image[] _childImages;

    /// <summary>
    /// 終了フラグ
    /// </summary>
    public bool isEnd
    {
        // Becomes true once workTime reaches timeSpan; with isLoop it is true only during the
        // frame before the reset.
        get { 
            return workTime >= timeSpan;
        }
    }

    /// <summary>
    /// 画像
    /// </summary>
    public Image image
    {
        get { return _image ? _image : _image = GetComponent<Image>();}
    }

    /// <summary>
    /// 子供たちの画像
    /// </summary>
    public Image[] childImages
    {
        // Child images are cached once; images added later are not tinted. The list includes this
        // object's own Image.
        get { return _childImages ?? (_childImages = GetComponentsInChildren<Image>()); }
    }

    /// <summary>
    /// 最初の処理
    /// </summary>
    void Awake()
    {
        // Stays idle until StartAnim turns Update on.
        enabled = false;
    }
    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        workTime += Time.deltaTime;
        // Clamping keeps ratio within 0..1 so Lerp never overshoots. Example: timeSpan 0.5 and
        // workTime 0.25 give ratio 0.5, the midpoint scale and colour.
        workTime = Mathf.Clamp(workTime, 0, timeSpan);

        // 色を変更する
        var ratio = (workTime / timeSpan);
        image.transform.localScale = Vector3.Lerp(initScale, endScale, ratio);
        image.color = Color.Lerp(initColor, endColor, ratio);
        foreach (var childImage in childImages)
        {
            childImage.color = image.color;
        }

        // The reset happens after the final frame is drawn at ratio 1, so each loop shows its end
        // state once.
        if (isLoop && workTime >= timeSpan)
        {
            workTime = 0;
        }
    }

    /// <summary>
    /// スタート
    /// 初期位置から表示させる
    /// </summary>
    [ContextMenu("Start")]
    public void StartAnim()
    {
        // Applies the start values immediately so the first frame does not flash the previous
        // state.
        workTime = 0;
        image.color = initColor;
        image.transform.localScale = initScale;
        foreach (var childImage in childImages)
        {
            childImage.color = initColor;
        }
        enabled = true;
    }

    /// <summary>
    /// エンド
    /// 最終的な表示位置から表示させる
    /// </summary>
    [ContextMenu("End")]
    public void EndAnim()
    {
        // Marks the animation finished, applies the end scale and colour, and stops updating.
        workTime = timeSpan;
        image.color = endColor;
        image.transform.localScale = endScale;
        foreach (var childImage in childImages)
        {
            childImage.color = endColor;
        }
        enabled = false;
    }
}
