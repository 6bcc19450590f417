/*
 * Shows a damage number on a text mesh. Play sets the text, records the position, reveals the
 * object and starts a coroutine. The coroutine lifts the text 0.5 units in 0.2 seconds, holds for
 * 0.3 seconds, fades it out over 0.3 seconds and then destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageEffectController : MonoBehaviour
{
    /// <summary>
    /// ダメージを表示するためのテキストメッシュ
    /// </summary>
    [SerializeField]
    private TextMesh textMesh;

    /// <summary>
    /// デフォルトの座標
    /// </summary>
    private Vector3 defaultPosition;

	void Awake ()
    {
        // Hidden until Play; each instance is used once, since the coroutine destroys it.
        gameObject.SetActive(false);
	}
	
    /// <summary>
    /// The object is activated before StartCoroutine, which Unity refuses on an inactive object;
    /// the start position is wherever the object sits at call time.
    /// </summary>
    public void Play(string text)
    {
        //表示するダメージの設定
        textMesh.text = text;
        textMesh.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        //デフォルトの座標
        defaultPosition = transform.localPosition;
        //表示開始
        gameObject.SetActive(true);
        //演出を開始
        StartCoroutine(animation());
    }

    /// <summary>
    /// ダメージ表示演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator animation()
    {
        //一端更新を待つ
        yield return 0;

        float time = 0.0f;
        float timeOut = 0.2f;
        Vector3 position = defaultPosition;
        //すっと上に行く
        while (time < timeOut) {
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0.0f, timeOut);

            // Linear rise: at time 0.1 the text sits 0.25 above its start.
            position.y = defaultPosition.y + (0.5f * (time / timeOut));
            transform.localPosition = position;
            yield return 0;
        }
        //つくまで座標設定
        position.y = defaultPosition.y + 0.5f;
        transform.localPosition = position;
        Vector3 nowPosition = position;
        //少し待つ
        yield return new WaitForSeconds(0.3f);

        //色を取得
        Color color = textMesh.color;
        timeOut = 0.3f;
        time = 0.0f;

        //だんだん消える
        while (time < timeOut)
        {
            // Alpha falls linearly from 1 to 0; at 0.15 seconds it is 0.5.
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0.0f, timeOut);

            //透明度を変更
            color.a = 1.0f - (time / timeOut);
            textMesh.color = color;

            //座標設定
            transform.localPosition = position;
            yield return 0;
        }
        //完全に透明にする
        color.a = 0.0f;
        textMesh.color = color;
        //座標設定
        transform.localPosition = position;
        yield return 0;
        //オブジェクトを破壊
        Destroy(this.gameObject);
        //更新を待つ
        yield return 0;
    }
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
