/*
 * Starts the configured background track through the shared sound player when the object starts
 * and, when DestoryStop is set, tells that player to stop background music when the object is
 * destroyed.
 */
using Assets;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;

public class AutoPlayBgm : MonoBehaviour {
  public CRISoundPlayer.BgmTypeEnum BgmType = CRISoundPlayer.BgmTypeEnum.BGM_02;
  public bool DestoryStop = true;

  // Use this for initialization
  void Start () {
    SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm(BgmType , true);
	}

  private void OnDestroy()
  {
    if (DestoryStop )
    {
      SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();
    }
  }
}
