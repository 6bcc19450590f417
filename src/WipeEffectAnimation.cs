/*
 * On click, starts loading the Battle scene and plays the wipe animation on the
 * FrontWindowEffecter object; the scene switches once loading is ready and enough time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement; // SceneManagerを使用
using Assets;

public class WipeEffectAnimation : MonoBehaviour
{
    float time = 0;
    void OnEnable()
    {
    }

    void Update()
    {
    }

    public void OnButtonClick()
    {
        StartCoroutine("OnButtonClickCl");

        GameObject ob = GameObject.Find("FrontWindowEffecter");
        Animator animator = ob.GetComponent<Animator>();
        animator.Play("wipe");

    }

    public IEnumerator OnButtonClickCl()
    {
        // ロードするシーンを指定
        AsyncOperation async = SceneManager.LoadSceneAsync("Battle");

        // シーンをロードする準備ができても、すぐにロードシーンに移動しない
        async.allowSceneActivation = false;

        // 残り10％のところで止まる。つまりここでロード中...
        while (true)
        {
            time += Time.deltaTime;
            // Unity holds progress at 0.9 while activation is off, so this waits for that point
            // and for at least 1.3 seconds counted in time.
            if ((async.progress >= 0.9f) && (1.3f <= time))
            {
                break;
            }
            yield return 0;
        }

        // ここでシーンを移行する
        async.allowSceneActivation = true;
    }

}
