/*
 * Fills a profile plate with rank, title, name, deck name, rank icon, partner image and card
 * thumbnail. SetUserData builds it from the local user and OutGameDataContainer, with the player
 * ID and state icon hidden. SetUserProfile builds it from another player's ProfileModel and shows
 * the player ID and state icon. The images load through coroutines on this component, so each
 * sprite is set whenever its asset arrives rather than when the method returns.
 */
using System.Linq;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class UserProfilePlate : MonoBehaviour
{
    [SerializeField]
    private Text rankText; //マイプロフィールプレート用ランク表示
    [SerializeField]
    private Text playerIdText; //マイプロフィールプレート用プレイヤーID表示
    [SerializeField]
    private GameObject playerIdObj; //プレイヤーID表示用親オブジェクト
    [SerializeField]
    private Image friendSateIcon; //プレーヤーIDの上にある状態表示アイコン
    /// <summary>
    /// Indexed by State minus one, so State 1 uses the first sprite.
    /// </summary>
    [SerializeField]
    private Sprite[] friendStateSprite;

    [SerializeField]
    private Text userTitle;
    [SerializeField]
    private Text userName;
    [SerializeField]
    private Image rankIcon;

    [SerializeField]
    private Image partnerImage;
    [SerializeField]
    private Image cardImage;

    [SerializeField]
    private GameObject deckNameObj;//デッキ名表示用親オブジェクト
    [SerializeField]
    private Text deckName;

    public void SetUserData(UserModel user)
    {
        rankText.text = user.GetUserRankModel().ModelData.Rank.ToString();

        var titleModel = user.GetTitleModel();
        userTitle.text = titleModel.ModelData.Title;
        userName.text = user.ModelData.Name;

        //デッキ取得
        var deckList = OutGameDataContainer.Instance.DeckList;
        var currentDeckId = OutGameDataContainer.Instance.CurrentDeckId;
        // Looks up the current deck by DeckId among the user's decks; its name and leader card are
        // used below.
        var deck = deckList.FirstOrDefault(x => x.ModelData.DeckId == currentDeckId);
        deckName.text = deck.ModelData.Name;

        playerIdObj.SetActive(false); //マイプロフィールはプレイヤーIDを非表示
        friendSateIcon.gameObject.SetActive(false); //マイプロフィールは状態アイコンを非表示

        var battleRankModel = OutGameDataContainer.Instance.Multi.GetMasterBattleRankModel();
        // Uses the rank from the master battle rank model when there is one, otherwise the highest
        // rank recorded in the mission data.
        var rank = battleRankModel != null ? battleRankModel.ModelData.Rank : OutGameDataContainer.Instance.Mission.UserActionData.HighestRank;
        StartCoroutine(AssetBundleHelper.LoadRankImage(rank.ToString(), (Sprite sprite) =>
        {
            rankIcon.sprite = sprite;
        }));

        // The thumbnail is the current deck's leader card, while the bust shot uses the user's
        // current partner and costume.
        var cardId = deck.GetLeaderCard().ModelData.CardId;
        var userPartner = OutGameDataContainer.Instance.GetCurrentUserPartnerModel();
        StartCoroutine(AssetBundleHelper.Partner.LoadOutgameBustshot(userPartner.ModelData.PartnerId, userPartner.ModelData.CostumeId, (Sprite s) =>
        {
            partnerImage.sprite = s;
        }));
        StartCoroutine(AssetBundleHelper.Card.LoadThumbSmall(CardModel.GetCardModel(cardId), (Sprite s) =>
        {
            cardImage.sprite = s;
        }));
    }

    /// <summary>
    /// The rank text uses the profile's Rank, while the rank icon uses its BattleRank.
    /// </summary>
    public void SetUserProfile(ProfileModel profile, bool isVisibleDeckName = false)
    {
        rankText.text = profile.ModelData.Rank.ToString();

        var titleModel = profile.GetTitleModel();
        userTitle.text = titleModel.ModelData.Title;
        userName.text = profile.ModelData.Name;

        StartCoroutine(AssetBundleHelper.LoadRankImage(profile.ModelData.BattleRank.ToString(), (Sprite sprite) =>
        {
            rankIcon.sprite = sprite;
        }));

        StartCoroutine(AssetBundleHelper.Card.LoadThumbSmall(profile.GetMainCardModel(), (Sprite s) =>
        {
            cardImage.sprite = s;
        }));

        playerIdText.text = profile.ModelData.PlayerId.ToString();

        // Hidden at the start of every call, including when isVisibleDeckName is true.
        deckNameObj.SetActive(false);

        // State 0 or below hides the state icon; a positive state picks its sprite as described at
        // friendStateSprite.
        if (profile.ModelData.State <= 0)
        {
            friendSateIcon.gameObject.SetActive(false);
        }
        else
        {
            friendSateIcon.sprite = friendStateSprite[profile.ModelData.State - 1];
        }

        if (isVisibleDeckName)
        {
            //デッキ取得
            var deckList = OutGameDataContainer.Instance.DeckList;
            var currentDeckId = OutGameDataContainer.Instance.CurrentDeckId;
            var deck = deckList.FirstOrDefault(x => x.ModelData.DeckId == currentDeckId);
            deckName.text = deck.ModelData.Name;
        }
        else
        {
            deckNameObj.SetActive(false);
        }

        StartCoroutine(AssetBundleHelper.Partner.LoadOutgameBustshot(profile.ModelData.PartnerId, profile.ModelData.CostumeId, (Sprite s) =>
        {
            partnerImage.sprite = s;
        }));
    }
}
