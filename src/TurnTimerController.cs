/*
 * Runs the turn time limit. While IsUse is set, Update adds frame time to NowTimer and drains the
 * image fill from 1 to 0 over TimeOut seconds. During the last AlertLimiTime seconds it shows the
 * whole seconds left, and it ends the turn when time runs out.
 */
using UnityEngine;
using Assets.Revolve.Scripts.Battle.View;
using UnityEngine.UI;
using System.Diagnostics;

public class TurnTimerController : MonoBehaviour
{

    float vec = 1f;
    const float AlertLimiTime = 9f;
    float TimeOut = 90f;

    float time = 0;
    float NowTimer = 0;

    public bool IsUse = false;
    [SerializeField]
    Image _image;
    [SerializeField]
    Text _timerText;

    readonly Stopwatch _stopwatch = new Stopwatch();

    void Start()
    {
        IsUse = false;
        Reset();
    }

    public void Reset()
    {
        _image.fillAmount = 1;
        _timerText.enabled = false;
        NowTimer = 0f;
        vec = -1f;
        time = 1;
    }

    void Update()
    {
        if (!IsUse)
        {
            return;
        }

        NowTimer += Time.deltaTime;
        if (NowTimer >= TimeOut)
        {
            // Clamped so the fill bottoms out at 0 and the timeout branch below still runs.
            NowTimer = TimeOut;
        }

        var progress = NowTimer / TimeOut;

        _image.fillAmount = 1 - progress;

        if (TimeOut - NowTimer <= AlertLimiTime)
        {
            var leftSecond = TimeOut - NowTimer;
            _timerText.enabled = true;
            // For example, 8.2 s left shows "9". With NowTimer at 85, the fill is 1 - 85/90, about
            // 0.06.
            _timerText.text = string.Format("{0:0}", Mathf.CeilToInt(leftSecond));
        }

        if (NowTimer >= TimeOut)
        {
            // Clearing IsUse makes SetTurnEnd run only once; Reset does not set IsUse again.
            IsUse = false;
            _timerText.enabled = false;
            UIController.Instance.SetTurnEnd();
        }

    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if(!IsUse)
            {
                return;
            }
            //一時停止
            _stopwatch.Reset();
            _stopwatch.Start();
        }
        else
        {
            if (!IsUse)
            {
                return;
            }
            _stopwatch.Stop();
            // Time spent paused is measured in real milliseconds and added on resume, so time in
            // the background still counts against the turn.
            NowTimer += (_stopwatch.ElapsedMilliseconds * 0.001f);
            _stopwatch.Reset();
        }
    }
}
