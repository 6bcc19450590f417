/*
 * On start, sets up a solo story quest. It queues two adventure labels, the window to open and the
 * scene order Adv, Battle, Adv, Mypage. It then gives the battle container the current deck for
 * both sides.
 */
using UnityEngine;
using Revolve.DataContainer;
using Revolve.Utility;
using System.Linq;
using Revolve.Models;

public class EnterQuest : MonoBehaviour {

  [SerializeField]
  private UserProfilePlate userProfile;

  /// <summary>
  /// Runs on each enable, so the profile plate is refreshed from the stored user whenever the
  /// object is shown again.
  /// </summary>
  void OnEnable() {
    UserModel userModel = OutGameDataContainer.Instance.UserModel;
    userProfile.SetUserData(userModel);
  }

	void Start () {
    OutGameDataContainer.Instance.EnqueueAdvLabel("001_start");
    OutGameDataContainer.Instance.EnqueueAdvLabel("001_end");
    OutGameDataContainer.Instance.SetOpenWindowName("QuestSoloStoryWindow");
    OutGameDataContainer.Instance.PushNextSceneNameEnum(SceneNameEnum.Adv);
    OutGameDataContainer.Instance.PushNextSceneNameEnum(SceneNameEnum.Battle);
    OutGameDataContainer.Instance.PushNextSceneNameEnum(SceneNameEnum.Adv);
    OutGameDataContainer.Instance.PushNextSceneNameEnum(SceneNameEnum.Mypage);

    // The deck whose id equals CurrentDeckId is used below as both the enemy deck and the user
    // deck.
    DeckModel deck = OutGameDataContainer.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == OutGameDataContainer.Instance.CurrentDeckId);
    BattleDataContainer.Instance.KeepDestory();
    BattleDataContainer.Instance.SetEnemyDeckCardList(deck.ToCardList(CardModel.SortOption.eNone));
    BattleDataContainer.Instance.SetUserDeckCardList(deck.ToCardList(CardModel.SortOption.eNone));
	}
	
	void Update () {
	
	}
}
