/*
 * Host side of a room battle: queues the return to Mypage with MultiTopWindow, sets PlayerOne in
 * Room mode, stores the current deck as the user deck and fades to Battle over 0.3 seconds.
 */
using UnityEngine;

using Revolve.DataContainer;
using Revolve.Utility;
using System.Linq;
using Revolve.Models;

public class EnterRoomHost : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

  public void OnEnterRoomHost() {
    OutGameDataContainer.Instance.PushNextSceneNameEnum(Revolve.Utility.SceneNameEnum.Mypage);
    OutGameDataContainer.Instance.SetOpenWindowName("MultiTopWindow");
    DeckModel deck = OutGameDataContainer.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == OutGameDataContainer.Instance.CurrentDeckId);
    // Only the host's own deck is set here; no enemy data is stored.
    BattleDataContainer.Instance.Controller = GameEngine.ControllerType.PlayerOne;
    BattleDataContainer.Instance.BattleMode = BattleDataContainer.BattleModeEnum.Room;
    BattleDataContainer.Instance.SetUserDeckCardList(deck.ToCardList(CardModel.SortOption.eNone));
    FadeSceneTransition.Instance.FadeChangeScene(Revolve.Utility.SceneNameEnum.Battle, 0.3f);
  }
}
