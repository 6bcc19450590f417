/*
 * Enters a room battle as the guest. It queues Mypage as the scene to return to with
 * MultiTopWindow open, and marks this side as PlayerTwo in Room mode. It stores the current deck
 * and this user's uid in the enemy slots, then fades to Battle.
 */
using UnityEngine;
using Revolve.DataContainer;
using Revolve.Utility;
using System.Linq;
using Revolve.Models;

public class EnterRoomGuest : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

  public void OnEnterRoomGuest() {
    OutGameDataContainer.Instance.PushNextSceneNameEnum(Revolve.Utility.SceneNameEnum.Mypage);
    OutGameDataContainer.Instance.SetOpenWindowName("MultiTopWindow");
    DeckModel deck = OutGameDataContainer.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == OutGameDataContainer.Instance.CurrentDeckId);
    BattleDataContainer.Instance.Controller = GameEngine.ControllerType.PlayerTwo;
    BattleDataContainer.Instance.BattleMode = BattleDataContainer.BattleModeEnum.Room;
    // As guest, the current deck goes into the enemy slot, while EnterRoomHost fills the user
    // slot.
    BattleDataContainer.Instance.SetEnemyDeckCardList(deck.ToCardList(CardModel.SortOption.eNone));
    BattleDataContainer.Instance.SetEnemyData(OutGameDataContainer.Instance.UserModel.ModelData.Uid);
    FadeSceneTransition.Instance.FadeChangeScene(Revolve.Utility.SceneNameEnum.Battle, 0.3f);
  }
}
