/*
 * Drives a CRT effect with random glitch bursts. A coroutine emits a burst length at random
 * intervals, and the subscriber rolls new burst parameters and resets the burst clock. An update
 * loop then fades the noise from its peak down to the base level over the start of each burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class CRTRandomizer : MonoBehaviour
{
    [SerializeField] private CRT crt;

    void Start()
    {
        var timer = Observable.FromCoroutine<float>(RandomInterval);
        var totalTime = 0.0f;
        var time = 0.0f;
        var noisePower = 0.0f;
        var baseNoisePower = 0.0f;
        var noisyTime = 0.0f;
        var offset = Vector2.zero;
        var baseOffset = Vector2.zero;
        timer.Subscribe(t =>
        {
            totalTime = t;
            time = 0.0f;
            noisePower = Random.Range(0f, 1f);
            // Clamp01 turns the negative half of this range into 0, so the base level falls
            // between 0 and 0.01.
            baseNoisePower = Mathf.Clamp01(Random.Range(-0.01f, 0.01f));
            noisyTime = Random.Range(0.0f, 0.5f);
            crt.SinNoiseWidth = Random.Range(0f, 30f);
        });
        this.UpdateAsObservable().Subscribe(_ =>
        {
            var t = time / totalTime;  // 現状の時間
            // nt reaches 1 once t passes noisyTime. With noisyTime 0.25 and a 0.4-second burst,
            // the noise is back at base after 0.1 seconds.
            var nt = Mathf.Clamp01(t / noisyTime); // ノイズデータ参照用
            var nv = baseNoisePower + noisePower * (1.0f - nt);
            crt.NoiseX = nv * 0.5f;
            crt.RGBNoise = nv * 0.7f;
            crt.SinNoiseScale = nv * 1.0f;
            crt.SinNoiseOffset += Time.deltaTime * 2.0f;
            crt.Offset = baseOffset + offset * (nv + baseNoisePower * t * 4);
            time += Time.deltaTime;
        });
        
    }

    IEnumerator RandomInterval(System.IObserver<float> observer)
    {
        while (true)
        {
            var wait = Random.Range(0.2f, 0.5f);
            observer.OnNext(wait);
            // The wait before the next burst is rolled separately from the burst length sent
            // above.
            yield return new WaitForSeconds(Random.Range(1.0f, 4.0f));
        }
    }
}
