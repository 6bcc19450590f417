using Revolve.DataContainer;
using Revolve.Utility;
using UnityEngine;
using Utage;

/// <summary>
/// The Adv scene: plays the next queued scenario label, then moves on to the next queued scene.
/// Each Adv entry of the scene queue has its label in the label queue; an empty label plays nothing.
/// </summary>
public class AdvSceneController : MonoBehaviour
{
    [SerializeField]
    private AdvEngine engine;

    private bool isPlaying;

    void Start()
    {
        //フェードインで表示
        FadeSceneTransition.Instance.EndSceneLoading();

        string label = OutGameDataContainer.Instance.DequeueAdvLabel();
        if (!string.IsNullOrEmpty(label))
        {
            engine.JumpScenario(label);
        }
        isPlaying = true;
    }

    void Update()
    {
        // シナリオ終了で次のシーンへ (a scene change asked for while the fade-in runs would be dropped)
        if (isPlaying && engine.IsEndScenario && !FadeSceneTransition.Instance.IsFading.Value)
        {
            isPlaying = false;
            ChangeNext();
        }
    }

    void ChangeNext()
    {
        FadeSceneTransition.Instance.FadeChangeScene(OutGameDataContainer.Instance.GetNextSceneNameEnum(), 0.3f);
    }
}
