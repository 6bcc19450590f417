/*
 * Fills the home screen header from a UserModel: title, name, rank, experience to the next rank,
 * experience bar, gold, craft points and paid stones. Rank progress is derived from the
 * UserRankModel entries for the current rank and the next one.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.uGui;

public class HeaderController : MonoBehaviour
{
    //称号
    [SerializeField] private Text userTitle;

    //ユーザーネーム
    [SerializeField] private Text userName;

    //ランク
    [SerializeField] private Text userRank;

    //次のランクまでの距離
    [SerializeField] private Text nextExp;

    // バー
    [SerializeField] private SimpleBar expBar;

    //ゴールド
    [SerializeField] private Text gold;

    //クラフトポイント
    [SerializeField] private Text craftPoint;

    //石
    [SerializeField] private Text stone;

    //-----  ユーザーデータを変更するメソッド [Start]  ---------------//

    /// <summary>
    /// ユーザーデータが更新されたら呼ばれる
    /// </summary>
    /// <param name="user"></param>
    public void UpdateUserDataUi(UserModel user)
    {
        // A null model is logged and leaves every field as it was.
        if (null == user)
        {
            Debug.LogError("Header Error UserModel is null");
            return;
        }

        // ユーザー情報
        var userData = user.ModelData;

        // タイトル取得
        var title = user.GetTitleModel();
        userTitle.text = title.ModelData.Title;

        //　ユーザーネーム
        userName.text = userData.Name;

        //　ランク
        userRank.text = userData.Rank.ToString();

        // 次のランクとの距離と現在のUI数値
        var nowRankModel = UserRankModel.GetUserRankModel(userData.Rank);
        // tailNumber is the total experience that separates the current rank from the next one.
        var nextRankModel = nowRankModel.GetNextRankModel((int)TargetRankEnum.NEXT);
        var tailNumber = nextRankModel.ModelData.TotalExp - nowRankModel.ModelData.TotalExp;

        // When the next rank needs no more total experience than the current one, the text shows
        // MAX and the bar is filled with the current Exp as both value and maximum.
        if (0 == tailNumber)
        {
            nextExp.text = "MAX";
            expBar.MaxValue = userData.Exp;
            expBar.Value = userData.Exp;
        }
        else
        {
            //　次のランクまでの距離
            nextExp.text = (nextRankModel.ModelData.TotalExp - userData.Exp).ToString();

            // The bar covers only the current rank's span. For example, rank totals of 100 and 250
            // with an Exp of 180 give a bar of 80 out of 150, and the text shows 70.
            expBar.MaxValue = tailNumber;
            expBar.Value = userData.Exp - nowRankModel.ModelData.TotalExp;
        }


        //　ゴールド
        gold.text = userData.Gold.ToString();

        // クラフトポイント
        craftPoint.text = userData.CraftPoint.ToString();

        //　ジェネプレミアム
        stone.text = userData.StonePayment.ToString();
    }
    //------------------------------------//
}
