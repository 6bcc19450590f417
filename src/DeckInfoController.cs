/*
 * Fills a deck summary panel with the deck title and card counts by level and by element. It also
 * lets the player rename the deck through an input dialog and a name-change GET request. The
 * three-argument SetDeckInfo stores deckId, which OnDeckNameEdit requires to be positive. If the
 * input is empty or the server reports failure, a message dialog appears, and its OK button
 * reopens the edit dialog one frame later through OpenEdit. On success the cached deck model in
 * OutGameDataContainer and the title label both take the new name. The UI stays blocked until a
 * request callback sets isOpen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HTTP;
using Newtonsoft.Json;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;

//デッキの情報
public class DeckInfoController : MonoBehaviour {

    //デッキ名
    [SerializeField]
    private Text deckTilte;
    //コスト1
    [SerializeField]
    private Text cost0Text;
    //コスト2
    [SerializeField]
    private Text cost1Text;
    //コスト3
    [SerializeField]
    private Text cost2Text;
    //コスト4
    [SerializeField]
    private Text cost3Text;
    //コスト5
    [SerializeField]
    private Text cost4Text;
    //火
    [SerializeField]
    private Text elementFireText;
    //水
    [SerializeField]
    private Text elementWaterText;
    //風
    [SerializeField]
    private Text elementWindText;
    //土
    [SerializeField]
    private Text elementEarthText;
    //闇
    [SerializeField]
    private Text elementDarkText;
    //光
    [SerializeField]
    private Text elementLightText;

    //デッキID
    private int deckId;

    //デッキ情報をセット
    public void SetDeckInfo(string deckTitleString, List<CardModel> deckCardList) {

        // Only the title label is optional; every count label is written without a check.
        if (deckTilte != null) {
            //デッキタイトル
            deckTilte.text = deckTitleString;
        }

        //コスト0の枚数をセット
        var cost0 = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Level == 0).Count();
        // Each costN label shows the cards whose ModelData.Level equals N, skipping null entries;
        // a deck with levels 0, 0 and 3 gives cost0 "2", cost3 "1" and "0" for the rest.
        cost0Text.text = cost0.ToString();

        //コスト1の枚数をセット
        var cost1 = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Level == 1).Count();
        cost1Text.text = cost1.ToString();

        //コスト2の枚数をセット
        var cost2 = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Level == 2).Count();
        cost2Text.text = cost2.ToString();

        //コスト3の枚数をセット
        var cost3 = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Level == 3).Count();
        cost3Text.text = cost3.ToString();

        //コスト4の枚数をセット
        var cost4 = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Level == 4).Count();
        // Level 4 is the highest level counted, so a card with any other level appears in none of
        // the five cost labels.
        cost4Text.text = cost4.ToString();

        //火属性の枚数
        var fire = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Element == (int)Revolve.Utility.Element.Fire).Count();
        // Elements are compared as int casts of Revolve.Utility.Element. A card with any other element
        // value appears in no element count.
        elementFireText.text = fire.ToString();

        //水属性の枚数
        var water = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Element == (int)Revolve.Utility.Element.Water).Count();
        elementWaterText.text = water.ToString();

        //風属性の枚数
        var wind = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Element == (int)Revolve.Utility.Element.Wind).Count();
        elementWindText.text = wind.ToString();

        //土の枚数
        var earth = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Element == (int)Revolve.Utility.Element.Earth).Count();
        elementEarthText.text = earth.ToString();

        //闇の枚数
        var dark = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Element == (int)Revolve.Utility.Element.Dark).Count();
        elementDarkText.text = dark.ToString();

        //光の枚数
        var light = deckCardList
            .Where(x => x != null)
            .Where(cardModel => cardModel.ModelData.Element == (int)Revolve.Utility.Element.Light).Count();
        elementLightText.text = light.ToString();
    }

    //デッキ情報をセット
    public void SetDeckInfo(int deckId, string deckTitleString, List<CardModel> deckCardList) {

        // The id is stored before display so that a later rename targets this deck; the
        // two-argument overload leaves deckId as it was, which is 0 on a fresh component.
        this.deckId = deckId;

        // All label updates go through the two-argument overload, so both overloads show the same
        // counts.
        SetDeckInfo(deckTitleString, deckCardList);

    }

    //デッキタイトル変更
    public void OnDeckNameEdit() {

        // An id of 0 or below disables renaming, for example when only the two-argument
        // SetDeckInfo has been called.
        if(deckId <= 0) {
            // No dialog opens and no request is sent.
            return;
        }

        //画面を開く
        TransitionSystem.openDialog("Dialog/InputFieldDialog", R_M.Msg("2_1_4_1"), false);
        //ダイアログを参照
        var inputFieldDialog = TransitionSystem.GetDialogObject().GetComponent<InputFieldDialog>();
        //デッキ名追加
        inputFieldDialog.SetInputValue(deckTilte.text);

        //ok押下イベント登録
        TransitionSystem.bindDialogPositiveButton(() => {

            //デッキ名
            var input = inputFieldDialog.GetInputValue();

            //空チェック
            if (string.IsNullOrEmpty(input)) {
                //ダイアログを表示
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_4_1"), true);
                //ok押下
                TransitionSystem.bindDialogPositiveButton(() => {

                    //再実行
                    StartCoroutine(OpenEdit());

                }, true);
                //終了
                return;
            }

            //HTTP APIモデル
            var jsonApiModel = Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
            //セッションモデル
            var sessionModel = OutGameDataContainer.Instance.SessionModel;
            //ヘッダーデータ
            var headerData = sessionModel.GetHeaderData();

            // This flag releases the UI block started below. It is set only inside the request
            // callbacks.
            var isOpen = false;

            // The name is passed through Uri.EscapeDataString so that spaces or an ampersand
            // cannot split the query; "My Deck" is sent as "My%20Deck".
            var queryParam = "?deck_id=" + deckId + "&name=" + System.Uri.EscapeDataString(input) ;

            //デッキ名変更API実行
            jsonApiModel.GetRequest<SuccessResponse>("deck/name_change" + queryParam, headerData)
                .Subscribe(res => {

                    // On success, the matching deck in the shared deck list is renamed as well as
                    // the label, so both hold the same name.
                    if (res.Success) {
                        //成功

                        //デッキリスト
                        var deckList = OutGameDataContainer.Instance.DeckList;

                        //デッキIDに一致するデッキを検索
                        var deckModel = deckList.FirstOrDefault(x => x.ModelData.DeckId == deckId);

                        //デッキ名変更
                        deckModel.ModelData.Name = input;

                        // The label changes only after the server reports success; on failure it
                        // keeps the old name.
                        deckTilte.text = input;

                    } else {

                        //ダイアログを表示
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_4_2"), true);
                        //ok押下
                        TransitionSystem.bindDialogPositiveButton(() => {

                            //再実行
                            StartCoroutine(OpenEdit());

                        }, true);
                    }

                    // This is set after both the success and the failure branch, so the UI block
                    // ends either way.
                    isOpen = true;

                }, ex => {
                    // A request error shows no dialog; it only ends the block and leaves the name
                    // unchanged.
                    isOpen = true;
                });

            //ブロッキング
            FrontWindowEffecter.BlockingUi(this, () => {
                // The blocking predicate reports true only once one of the request callbacks has
                // set isOpen.
                if (isOpen) {
                    // Reaching this point means a request callback has already run.
                    return true;
                }
                // This is returned while the request is still in flight.
                return false;
            });

        }, false);
    }

    //デッキ編集枠を開く
    IEnumerator OpenEdit() {
        // The edit dialog is reopened one frame later, not inside the message dialog's OK
        // callback; it is prefilled from the label, so it shows the current name, not the rejected
        // input.
        yield return null;

        //デッキ編集枠を再表示
        OnDeckNameEdit();
    }
}
