/*
 * Fades over 0.3 seconds to whichever scene the data container holds next.
 */
using UnityEngine;
using Revolve.Utility;
using UnityEngine.SceneManagement;
using Revolve.DataContainer;

public class SimpleSceneFade : MonoBehaviour {

  public void OnChangeScene() {
    // If no container instance exists, a new one is created just to ask it for the next scene.
    OutGameDataContainer outGameDataContainer = OutGameDataContainer.Instance ?? new OutGameDataContainer();
    FadeSceneTransition.Instance.FadeChangeScene(outGameDataContainer.GetNextSceneNameEnum(), 0.3f);
  }
}
