/*
 * Drives a download test screen. Three entry points start the same file list through different
 * installer observables, report progress to a slider and text, and time the run. Installing is the
 * shared flag. Its changes start or stop the stopwatch and screen sleep, gate FPS sampling and
 * switch the two buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Assets.Revolve.Scripts.Utility.File;
using System;
using Revolve.Utility.Debug;
using System.Diagnostics;
using System.Linq;
using System.IO;
using Debug = UnityEngine.Debug;

public class test : MonoBehaviour
{
    public Slider ProgresSlider;
    public Text ProgressText;
    public Text DownloadTimerText;
    /// <summary>
    /// The Update subscription shows its time every frame, so the last run's time stays visible
    /// after it stops.
    /// </summary>
    Stopwatch sw = new Stopwatch();
    System.IDisposable installerDisposable;
    public bool Installing { get; private set; }
    
    /// <summary>
    /// Each entry is the average of 10 FPS readings taken while installing. The list is cleared
    /// when a new install starts.
    /// </summary>
    List<float> totalFps = new List<float>();


    void Start()
    {
        Installing = false;
        // Published and ref-counted so both subscribers share a single per-frame poll of the flag.
        var instalingObserve = this.ObserveEveryValueChanged(_ => Installing).DistinctUntilChanged().Publish().RefCount();
        //タイマー表示
        this.UpdateAsObservable().Subscribe(_ =>
        {
            var now = (float)sw.ElapsedMilliseconds;
            // Converts milliseconds to seconds, so 1234 ms shows as 1.23.
            now *= 0.001f;
            DownloadTimerText.text = now.ToString("0.00");
        });

        instalingObserve.Where(x => x).Subscribe(_ =>
        {
            sw.Reset();
            sw.Start();

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            totalFps.Clear();
        });

        instalingObserve.Where(x => !x).Subscribe(_ =>
        {
            sw.Stop();

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        });

        ((System.IObservable<float>)FpsCounter.Current).Where(_ => Installing).Buffer(10, 10).Select(x => x.Average()).Subscribe(x =>
        {
            // Buffer(10, 10) takes non-overlapping runs of 10 readings, so 60 readings during an
            // install add 6 averages.
            totalFps.Add(x);
        });
    }

    public void InstallStart()
    {
        // A call made while installing is ignored. The flag is set before subscribing, so the
        // polling buttons flip on the next frame.
        if (Installing) return;
        Installing = true;

        // Repeated progress values are skipped, so the UI changes only when the fraction moves;
        // 0.1234 shows as 12.340%.
        var sheduledNotfier = new ScheduledNotifier<float>();
        sheduledNotfier.DistinctUntilChanged().Subscribe(x =>
        {
            ProgresSlider.value = x;
            ProgressText.text = (x * 100).ToString("0.000") + "%";
        });
        var fileList = GetList();

        installerDisposable = this.AssetInstallAyncAsObservable(fileList,sheduledNotfier).Subscribe(
            x =>
            {
                Complite();
            },
            ex =>
            {
                // Cancel clears the flag and disposes the subscription, then the message replaces
                // the progress text.
                Debug.Log("Download Error");
                Cancel();
                ProgressText.text = "Download Error";
            });

    }

    /// <summary>
    /// Same flow as InstallStart, through the Www installer.
    /// </summary>
    public void InstallStartWww()
    {
        if (Installing) return;
        Installing = true;

        var sheduledNotfier = new ScheduledNotifier<float>();
        sheduledNotfier.DistinctUntilChanged().Subscribe(x =>
        {
            ProgresSlider.value = x;
            ProgressText.text = (x * 100).ToString("0.000") + "%";
        });
        var fileList = GetList();

        installerDisposable = this.AssetInstallAyncWwwAsObservable(fileList, sheduledNotfier).Subscribe(
            x =>
            {
                Complite();
            },
            ex =>
            {
                Debug.Log("Download Error");
                Cancel();
                ProgressText.text = "Download Error";
            });
    }

    /// <summary>
    /// Same flow again, through the UniWeb installer.
    /// </summary>
    public void InstallStartUniWeb()
    {
        if (Installing) return;
        Installing = true;

        var sheduledNotfier = new ScheduledNotifier<float>();
        sheduledNotfier.DistinctUntilChanged().Subscribe(x =>
        {
            ProgresSlider.value = x;
            ProgressText.text = (x * 100).ToString("0.000") + "%";
        });
        var fileList = GetList();

        installerDisposable = this.AssetInstallAyncUniWebAsObservable(fileList, sheduledNotfier).Subscribe(
            x =>
            {
                Complite();
            },
            ex =>
            {
                Debug.Log("Download Error");
                Cancel();
                ProgressText.text = "Download Error";
            });
    }

    public void Cancel()
    {
        if (!Installing) return;

        Installing = false;
        if (installerDisposable != null)
        {
            installerDisposable.Dispose();
            installerDisposable = null;
        }
    }

    /// <summary>
    /// Builds a single entry that maps the remote file to a file of the same name under
    /// persistentDataPath.
    /// </summary>
    List<AssetInstaller.InstallData> GetList()
    {
        List<AssetInstaller.InstallData> fileList = new List<AssetInstaller.InstallData>();

        string url = "http://192.168.160.44/testfile";
        string savGawa = "testfile";
        fileList.Add(new AssetInstaller.InstallData(url, Path.Combine(Application.persistentDataPath, savGawa)));

        return fileList;
    }

    void Complite()
    {
        ProgresSlider.value = 1;
        // Average, Min and Max throw on an empty list, so 0 is shown when no sample of 10
        // frames was taken.
        ProgressText.text = string.Format(
            "Complite!" +
            "\nFPS:{0}" +
            "\nMin:{1}" +
            "\nMax:{2}",
            totalFps.DefaultIfEmpty().Average(), totalFps.DefaultIfEmpty().Min(), totalFps.DefaultIfEmpty().Max());
        // Clearing the flag after the text is set lets the Installing observer stop the stopwatch
        // on the next frame.
        Installing = false;
        installerDisposable = null;
    }
}
