using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// シェーダーを使用してアニメーションさせるスクリプト
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ActivAnimMaterial : MonoBehaviour
{
    /// <summary>
    /// アクティブフラグ
    /// </summary>
    [HideInInspector]
    public bool IsActive = false;

    /// <summary>
    /// アニメーションスピード
    /// </summary>
    [SerializeField] private float Speed =1f;

    /// <summary>
    /// 最大色サイズを取得
    /// （最終的に光る位置）
    /// </summary>
    [SerializeField] private float MaxAlphaValue = 1f;

    /// <summary>
    /// SerializeField: 更新するシェーダーの変数名
    /// </summary>
    [SerializeField]    private string ParamName = "_Color";

    /// <summary>
    /// Start is called just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        // RequireComponent
        var meshRenderer = GetComponent<MeshRenderer>();

        // 色を設定
        var material = meshRenderer.material;
        // The pulse starts from transparent; alpha falls by Speed per second and jumps back to
        // MaxAlphaValue while IsActive. Example: Speed 1, Max 1 gives a one-second sawtooth.
        float alpha = 0;
        var nowColor = material.GetColor(ParamName);
        nowColor.a = 0;
        // Accessing .material gives this renderer its own material copy, so other objects sharing
        // it do not pulse.
        material.SetColor(ParamName, nowColor);

        // Updateの実行
        // ゲームオブジェクトの破棄でストリームの終了
        this.UpdateAsObservable().Subscribe(_ => {
            // 透明度の変更
            alpha -= Time.deltaTime * Speed;
            // When inactive, alpha stays at 0, so clearing IsActive stops the pulse at the end of
            // the current cycle.
            if (alpha < 0)
            {
                // 透明度が負の数になったら
                if (IsActive)
                {
                    // アクティブの場合
                    alpha = MaxAlphaValue;
                }
                else
                {
                    // 非アクティブの場合
                    alpha = 0;
                }
            }
            // 色変更
            nowColor.a = alpha;
            material.SetColor(ParamName, nowColor);
        });
    }
}
