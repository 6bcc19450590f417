/*
 * Holds one shared set of debug options for the game. These cover AI tuning values, an operation
 * wait time, screen resolution and graphics quality switches, a bug-report upload, scene jumps, a
 * data wipe and read-only device details. Properties carry Category and the nested attribute types
 * as metadata for whatever reads these options. Actions that need confirmation open dialogs
 * through TransitionSystem and do their work in the bound positive-button callback. The bug report
 * runs as a coroutine wrapped in an observable, whose completion drives the closing dialog.
 */
using UnityEngine;
using System.ComponentModel;
using System;
using System.Collections;
using UniRx;
using Assets.Revolve.Scripts.Utility;
using LitJson;
using Revolve.Utility;
using LANLEDOR.TransitionSystem;

public class SROptions
{
    public SROptions()
    {
    }
    
    /// <summary>
    /// Created once by the static initialiser; Current always returns this instance, although the
    /// public constructor still allows others.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Raised only through OnPropertyChanged; none of the setters in this class call it.
    /// </summary>
    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Backing values for the AI and wait-time properties below; these defaults hold until a setter
    /// changes them.
    /// </summary>
    private float _aiMaxThinkingWait = 0.1f;
    private float _aiMinThinkingWait = 0.1f;
    private bool _isAiSendMaterial = true;
    private bool _isAiIsUseGimmick = true;
    private bool _isAiSummoning = true;
    private bool _isAiGimmickSet = true;
    private bool _isAiAttack = true;
    private float _gimmickWaitTime = 10.0f;
    private const string SlackToken = "YOUR_SLACK_TOKEN";
    private const string SlackChannel = "YOUR_SLACK_CHANNEL";

    private bool _isLocalUrl = false;

    public bool NodeLocalServer
    {
        get
        {
            return _isLocalUrl;
        }
        set
        {
            _isLocalUrl = value;
        }
    }

    private bool _playerAI = false;

    public bool PlayerAI
    {
        get
        {
            return _playerAI;
        }
        set
        {
            _playerAI = value;
        }
    }

    /// <summary>
    /// NumberRange records 0 to 60 as the limits, but the setter stores any value without clamping.
    /// </summary>
    [Category("AI")]
    [SROptions.NumberRange(0, 60)]
    public float AI最大思考時間
    {
        get { return _aiMaxThinkingWait; }
        set { _aiMaxThinkingWait = value; }
    }

    [Category("AI")]
    [SROptions.NumberRange(0, 60)]
    public float AI最低思考時間
    {
        get { return _aiMinThinkingWait; }
        set { _aiMinThinkingWait = value; }
    }
    
    [Category("AI")]
    public bool AIが手札を捨てるか
    {
        get { return _isAiSendMaterial; }
        set { _isAiSendMaterial = value; }
    }

    [Category("AI")]
    public bool AIがギミック錬成を使用するか
    {
        get { return _isAiIsUseGimmick; }
        set { _isAiIsUseGimmick = value; }
    }

    [Category("AI")]
    public bool AIがアニマ錬成を行うか
    {
        get { return _isAiSummoning; }
        set { _isAiSummoning = value; }
    }

    [Category("AI")]
    public bool AIがギミックセットを行うか
    {
        get { return _isAiGimmickSet; }
        set { _isAiGimmickSet = value; }
    }

    [Category("AI")]
    public bool AIが攻撃を行うか
    {
        get { return _isAiAttack; }
        set { _isAiAttack = value; }
    }

    [Category("操作待ち")]
    [SROptions.NumberRange(0, 100)]
    public float ギミック操作待機時間
    {
        get { return _gimmickWaitTime; }
        set { _gimmickWaitTime = value; }
    }


    private bool _isShuffle = true;

    /// <summary>
    /// None keeps the default screen size, and the other values index ScreenSizeLate to get a
    /// target height.
    /// </summary>
    public enum ScreenLateEnum
    {
        None = 0,
        VeryHigh = 1,
        High = 2,
        Normal = 3,
        Low = 4
    }
    
    ScreenLateEnum resocutionLateEnum = ScreenLateEnum.None;

    [Category("Utilities")]
    public ScreenLateEnum Resolution
    {
        get { return resocutionLateEnum; }
        // Setting the property applies the new resolution at once through SetResolution.
        set { SetResolution(value); }
    }

    /// <summary>
    /// Target heights indexed by ScreenLateEnum value; index 0 is never read because None takes the
    /// default branch.
    /// </summary>
    int[] ScreenSizeLate = new int[] { -1, 4096, 2048, 1024, 512 };

    [Category("Utilities")]
    public void SetResolution(ScreenLateEnum value)
    {
        resocutionLateEnum = value;

        if (resocutionLateEnum == 0)
            //初期値
            Screen.SetResolution(InitScene.DefaultScreenWidth, InitScene.DefaultScreenHeight, true);
        else
        {
            // The float cast keeps the division from truncating. For example, with a default
            // height of 1536, High (2048) gives about 1.33, which is capped to 1. Low (512) gives
            // one third, so 2048x1536 becomes 682x512 after the int casts.
            var late = (float)ScreenSizeLate[(int)resocutionLateEnum] / InitScene.DefaultScreenHeight;

            // Capping keeps the chosen size from ever going above the default.
            if (late > 1)
                //1倍に戻す
                late = 1F;

            //等倍した値を入れる
            int childWidth = (int)(InitScene.DefaultScreenWidth * late);
            int childHeight = (int)(InitScene.DefaultScreenHeight * late);

            Screen.SetResolution(childWidth, childHeight, true);
        }
    }

    [Category("Window")]
    public bool IsShuffle
    {
        get;
        set;
    }

    bool sendFlag = false;

    [Category("Utilities")]
    public void BugReport()
    {
        // Returns early while sendFlag is set, and both dialog outcomes clear it.
        if (sendFlag)
            return;

        // Any open dialog is closed first so the confirmation replaces it.
        TransitionSystem.closeDialog();
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", "バグレポートを送信しますか？");
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            TransitionSystem.closeDialog();
            TransitionSystem.openDialog("Dialog/NoButtonDialog", "送信中");
            // The coroutine is wrapped so its OnNext swaps the progress dialog for the completion
            // dialog.
            Observable.FromCoroutine<Unit>(sendBugReport).Subscribe(_ =>
            {
                sendFlag = false;

                TransitionSystem.closeDialog();
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "送信完了");
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                    TransitionSystem.closeDialog();
                });
            });
        });
        TransitionSystem.bindDialogNegativeButton(() =>
        {
            sendFlag = false;
            TransitionSystem.closeDialog();
        });
    }

    IEnumerator sendBugReport(IObserver<Unit> observer)
    {
        // The current ticks give each report a time-based title and file name.
        long dataName = DateTime.Now.Ticks;

        // When logging is off, the coroutine signals completion without uploading anything.
        if (!DebugLogger.Instance.IsLog)
        {
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
            yield break;
        }

        string logs = DebugLogger.Instance.GetLogMessages();
        // Logs go up as UTF-8 bytes in the form's file field, next to the token and channel
        // fields.
        byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(logs);

        SendSlackFileData sendResult = null;

        WWWForm sendForm = new WWWForm();
        sendForm.AddField("token", SlackToken);
        sendForm.AddField("channels", SlackChannel);
        sendForm.AddField("title", "BugReport-" + dataName);
        sendForm.AddField("filename", "BugReport-" + dataName);
        sendForm.AddField("filetype", "text");
        sendForm.AddBinaryData("file", bytesToEncode);

        // Waits for the upload, with the response text parsed into SendSlackFileData.
        yield return UniWebRx
            .Post("https://slack.com/api/files.upload", sendForm)
            .Select(x =>
            {
                return JsonMapper.ToObject<SendSlackFileData>(x);
            })
            .StartAsCoroutine(result =>
            {
                sendResult = result;

            });

        // Once the upload wait ends, the logger is cleared and completion is signalled without
        // checking the parsed result.
        DebugLogger.Instance.Clear();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    public class SendSlackFileData
    {
        public SendSlackFileData()
        {
        }
        /// <summary>
        /// Only the ok flag of the upload response is mapped.
        /// </summary>
        public bool ok { get; set; }
    }

    [Category("Debug")]
    public void Battle()
    {
        FadeSceneTransition.Instance.FadeChangeScene(Revolve.Utility.SceneNameEnum.MultiDebug, 0.3f);
    }

    [Category("Debug")]
    public void IAPDemo()
    {
        FadeSceneTransition.Instance.FadeChangeScene(Revolve.Utility.SceneNameEnum.IAPDemo, 0.3f);
    }

    [Category("Debug")]
    public void Adv()
    {
        FadeSceneTransition.Instance.FadeChangeScene(Revolve.Utility.SceneNameEnum.AdvDebug, 0.3f);
    }

    [Category("Debug")]
    public string NowGlaphicQuality
    {
        get
        {
            return QualitySettings.names[QualitySettings.GetQualityLevel()];
        }
    }

    [Category("Debug")]
    public void ChangeGlaphicQuality()
    {
        // Steps to the next quality level and wraps to 0 after the last one; for example, with six
        // levels, level 5 goes to 0.
        int levelNow = QualitySettings.GetQualityLevel();
        levelNow++;
        if (QualitySettings.names.Length <= levelNow)
            levelNow = 0;
        QualitySettings.SetQualityLevel(levelNow);
    }

    [Category("Debug")]
    public void DeleteData()
    {
        // Data is deleted only from the positive button; the negative button just closes the
        // dialog.
        TransitionSystem.closeDialog();
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", "データを削除しますか？");
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            TransitionSystem.closeDialog();
            DeleteStart();
        });
        TransitionSystem.bindDialogNegativeButton(() =>
        {
            TransitionSystem.closeDialog();
        });
    }

    private void DeleteStart()
    {
        // Removes every PlayerPrefs key before TitleMenuDataController.DeleteStart runs.
        PlayerPrefs.DeleteAll();
        TitleMenuDataController.DeleteStart();
    }

    [Category("System")]
    public string AppVersion
    {
        get { return Application.version; }
    }
    [Category("System")]
    public string AppBundle
    {
        get { return BundleVersion.GetBundleVersion(); }
    }

    [Category("System")]
    public string BundleIdentifier
    {
        get { return Application.bundleIdentifier; }
    }

    [Category("System")]
    public string GraphicsDeviceName
    {
        get { return SystemInfo.graphicsDeviceName; }
    }
    [Category("System")]
    public string DeviceModel
    {
        get { return SystemInfo.deviceModel; }
    }

    public void OnPropertyChanged(string propertyName)
    {
        // The null check skips raising when there are no subscribers.
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }

    /// <summary>
    /// Each nested attribute type only stores its constructor values in readonly fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        /// <summary>
        /// Arguments come as min then max, the reverse of the field declaration order.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
}
