/*
 * Fades this object's Image alpha whenever the camera position's move index changes. Index -1, the
 * normal camera, waits 0.5 s and then fades to 0 or 1 depending on NormalCameraIsAlphaZero. Any
 * other index fades at once to the opposite value. Each new index stops both coroutines first, so
 * only the latest fade runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// アルファ値を設定
/// </summary>
public class ImageAlphaChange : MonoBehaviour
{
    [SerializeField] Assets.CameraPosition _cameraPosition;

    /// <summary>
    /// 0-1 値なのか 1-0 値なのか
    /// </summary>
    [SerializeField] bool NormalCameraIsAlphaZero;

    /// <summary>
    /// Looked up on first access and then reused.
    /// </summary>
    Image _image;

    /// <summary>画像</summary>
    public Image image
    {
        get
        {
            if( !_image ) {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    [SerializeField]
    float TimeOut = 1;

    private void OnEnable()
    {
        // DistinctUntilChanged がないと何故か一回目で cameraposition == 1 になる
        _cameraPosition.MoveIndexReactiveProperty.TakeUntilDisable(this).DistinctUntilChanged().Subscribe( x => {
            // とりあえずコルーチンは全部止める
            StopCoroutine( "changeAlpha" );
            StopCoroutine( "WaitRun" );

            // 通常カメラか
            if( x == -1 ){
                // Coroutines are started by name so the string-based StopCoroutine calls can
                // cancel them.
                StartCoroutine( "WaitRun", (NormalCameraIsAlphaZero) ? 0f : 1f );
            }
            else{
                StartCoroutine( "changeAlpha", (NormalCameraIsAlphaZero) ? 1f : 0f );
            }
        });
    }

    IEnumerator WaitRun( float value )
    {
        // An index change within this delay stops WaitRun before the fade starts.
        yield return new WaitForSeconds(0.5f);
        StopCoroutine( "changeAlpha" );
        StartCoroutine( "changeAlpha", value );
    }

    /// <summary>
    /// アルファを変移
    /// </summary>
    private IEnumerator changeAlpha( float toAlpha ){
        Color color = this.image.color;
        float time = 0f;
        float startColor = color.a;
        // From alpha 0.2 toward 1 with TimeOut 1, wa is 0.8. After 0.5 s alpha is 0.2 + 0.8 × 0.5
        // = 0.6.
        float wa = toAlpha - startColor;
        yield return 0;
        while ( time < TimeOut ) {
            // The clamp makes the last step land on TimeOut exactly. A TimeOut of 0 skips the
            // loop, and alpha is set straight to the target.
            time = Mathf.Clamp( time + Time.deltaTime, 0f, TimeOut );
            color.a = startColor + wa * ( time / TimeOut );
            this.image.color = color;
            yield return 0;
        }

        color.a = toAlpha;
        this.image.color = color;
        yield return 0;
    }
}
