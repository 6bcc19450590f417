/*
 * Runs the gimmick-use wait window in the battle flow. A "GimmickCheck" state process calls Setup,
 * which shows the window, stores the time limit and looks for a ready auto gimmick to trigger.
 * Update counts down for the host and calls ExitSend at zero. ExitSend tells the flow the check is
 * over, at most once per Setup, guarded by isSend. A cancel, any play process, a gimmick send or a
 * gimmick use closes the window without sending anything.
 */
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GimmickWaitController : MonoBehaviour
{
    [SerializeField]
    private Text timeCount;
    [SerializeField]
    private GameObject CanselButton;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private GameObject SelectCardTitle;
    

    /// <summary>
    /// Remaining seconds; Update counts it down only for the host.
    /// </summary>
    private float time;

    /// <summary>
    /// Cleared in Setup so that GimmickCheckExit goes out once per check, however many callers
    /// reach ExitSend.
    /// </summary>
    private bool isSend;

    private bool isHost;

    void Start ()
    {
        gameObject.SetActive(false);

        var uiController = Assets.Revolve.Scripts.Battle.View.UIController.Instance;

        uiController.CancelGimmickAsObservable.Subscribe(
            (_) =>
            {
                Close();
            }
        ).AddTo(this);

        // No key filter here: any play process, whatever its key, closes the window.
        uiController.PlayProcessAsObservable.Subscribe(
            (_) =>
            {
                Close();
            }
        ).AddTo(this);

        // Time is read as a float and Host as a controller name, then both go to Setup.
        uiController.StateProcessAsObservable
            .Where(x => x.Key == "GimmickCheck")
            .Select(x => x.Jco)
            .Select(x => new
            {
                Time = x.GetValueToFloat("Time"),
                Host = x.GetValue("Host")
            })
            .Subscribe(x =>
            {
                Setup(x.Time, x.Host);
            }
            ).AddTo(this);
        
        uiController.SendUseGimmickAsObservable.Subscribe(
            (_) =>
            {
                Close();
            }
        ).AddTo(this);

        uiController.UseGimmickProcessAsObservable.Subscribe(
            (_) =>
            {
                Close();
            }
        ).AddTo(this);
    }

    /// <summary>
    /// ギミック発動設定
    /// </summary>
    /// <param name="time">残り時間</param>
    /// <param name="host">前提実行者</param>
    public void Setup(float time, string host)
    {
        gameObject.SetActive(true);

        this.time = time;

        isSend = false;

        //自分がホストかどうか
        isHost = (GameEngine.Instance.GetControllerType(host) == GameEngine.Instance.GetControllerType("Mine"));

        //カウントは自分ターンのみ表示
        timeCount.gameObject.SetActive(isHost);
        // The host gets the timer, the cancel button and the title; the other side only sees the
        // loading indicator.
        CanselButton.SetActive(isHost);
        loading.SetActive(!isHost);
        SelectCardTitle.SetActive(isHost);

        //自動発動のギミックがある場合、自動発動を開始
        {
            // Searches the host's Gimmick entries first and then its Grave. The first entry that
            // is auto, meets its condition and is not locked is triggered, and the search stops.
            // This step expects both objects to exist in the data manager.
            string targetPath = string.Format("{0}/Gimmick", host);
            var temObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(targetPath);

            bool hasAuto = false;
            foreach(var key in temObject.GetObjectKeys())
            {
                var obj = temObject.GetObject(key);
                var tIsAuto = obj.GetValue("IsAutoGimmick").ValueToBoolean();
                var gimmickCondition = obj.GetValue("GimmickCondition").ValueToBoolean();
                var tIsLock = obj.GetValue("IsLockGimmick").ValueToBoolean();
                // Example: an auto gimmick whose condition holds but which is locked is skipped.
                if (!tIsAuto || !gimmickCondition || tIsLock)
                    continue;

                Assets.Revolve.Scripts.Battle.View.UIController.Instance.UseAutomaticGimmick(targetPath + "/" + key, host);
                hasAuto = true;
                break;
            }

            if(!hasAuto)
            {
                string targetPath2 = string.Format("{0}/Grave", host);
                var temObject2 = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(targetPath2);
                foreach (var key in temObject2.GetObjectKeys())
                {
                    var obj = temObject2.GetObject(key);
                    var tIsAuto = obj.GetValue("IsAutoGimmick").ValueToBoolean();
                    var gimmickCondition = obj.GetValue("GimmickCondition").ValueToBoolean();
                    var tIsLock = obj.GetValue("IsLockGimmick").ValueToBoolean();
                    if (!tIsAuto || !gimmickCondition || tIsLock)
                        continue;

                    Assets.Revolve.Scripts.Battle.View.UIController.Instance.UseAutomaticGimmick(targetPath2 + "/" + key, host);
                    hasAuto = true;
                    break;
                }
            }

            // With no ready auto gimmick the check is reported finished right away. Otherwise the
            // window only closes, without GimmickCheckExit.
            if(!hasAuto)
            {
                ExitSend();
            } else
            {
                Close();
            }
        }
    }

    private void Update()
    {
        if (!isHost)
            return;

        // Once time reaches 0 the countdown stops, so ExitSend runs only on the frame that crosses
        // zero.
        if (time <= 0f)
            return;

        time -= Time.deltaTime;

        // Example: time 0.01 with deltaTime 0.016 gives -0.006, which is clamped to 0 before the
        // exit is sent.
        if(time < 0f)
        {
            time = 0;
            ExitSend();
        }

        // Shows 7.25 as "07.250".
        timeCount.text = time.ToString("00.000");
    }

    /// <summary>
    /// ウインドウ閉じる
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }


    /// <summary>
    /// ギミック発動確認終了指示送信処理
    /// </summary>
    public void ExitSend()
    {
        if (isSend)
            return;

        Assets.Revolve.Scripts.Battle.View.UIController.Instance.GimmickCheckExit();

        isSend = true;

        Close();
    }

}
