/*
 * Debug button that plays adventure scenes for a title prefix. Each handler builds label names
 * from the prefix and passes them to EnterAdv, which queues them in OutGameDataContainer and fades
 * out. SetTitle must run before any handler so that prefix is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Revolve.DataContainer;
using Revolve.Utility;

public class AdvDebugButton : MonoBehaviour {

  private const string start_suffix = "_01";
  private const string end_suffix = "_02";

  private string prefix;

  [SerializeField]
  private Text titleText;
  private bool isScenario;


  [SerializeField]
  private List<GameObject> buttons;
  public void SetTitle(string title) {
    titleText.text = title;
    prefix = title;
  }

  public void OnButton1() {
    EnterAdv(prefix + start_suffix, string.Empty);
  }

  public void OnButton2() {
    EnterAdv(string.Empty, prefix + end_suffix);
  }

  /// <summary>
  /// In scenario mode only the start label is played, the same as OnButton1.
  /// </summary>
  public void OnButton3() {
    if (isScenario) {
      OnButton1();
    }
    else {
      EnterAdv(prefix + start_suffix, prefix + end_suffix);
    }
  }

  /// <summary>
  /// Each non-empty label is enqueued with one Adv scene push, and AdvDebug is pushed last. For
  /// example, OnButton3 with title "A" queues labels A_01 and A_02 and pushes Adv, Adv, AdvDebug in
  /// that order before the 0.3 second fade.
  /// </summary>
  public void EnterAdv(string startAdv, string EndAdv) {
    OutGameDataContainer outGameDataContainer = OutGameDataContainer.Instance;
    outGameDataContainer.KeepDestory();
    // Clearing first drops scenes and windows queued by an earlier entry, so they do not mix with
    // these.
    outGameDataContainer.ClearNextSceneAndWindow();

    if (!string.IsNullOrEmpty(startAdv))
    {
      outGameDataContainer.EnqueueAdvLabel(startAdv);
      outGameDataContainer.PushNextSceneNameEnum(SceneNameEnum.Adv);
    }

    if (!string.IsNullOrEmpty(EndAdv))
    {
      outGameDataContainer.EnqueueAdvLabel(EndAdv);
      outGameDataContainer.PushNextSceneNameEnum(SceneNameEnum.Adv);
    }

    outGameDataContainer.PushNextSceneNameEnum(SceneNameEnum.AdvDebug);

    SceneNameEnum sceneNameEnum = outGameDataContainer.GetNextSceneNameEnum();

    FadeSceneTransition.Instance.FadeChangeScene(sceneNameEnum, 0.3f);
  }

  /// <summary>
  /// Hides the first two buttons, so buttons needs at least two entries.
  /// </summary>
  public void SetScenarioMode() {
    buttons[0].SetActive(false);
    buttons[1].SetActive(false);
    this.isScenario = true;
  }
}
