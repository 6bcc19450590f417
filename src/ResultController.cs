/*
 * Runs the end-of-battle sequence. The panel stays hidden until the first GameSet state from
 * UIController arrives. It then plays the defeat effect, the win or lose telop, voice and sounds,
 * and only after a fixed wait does it let Close proceed. Close hands off to Next, which copies the
 * battle outcome, turn count and engine log into ResultDataContainer and branches on battle mode.
 * Each mode path ends in NextScene, whose WaitSceneChange coroutine finishes the fade and picks
 * the following scene from OutGameDataContainer. In story battles a loss or draw can instead offer
 * a continue, which posts a request and reloads the battle scene.
 */
using System.Collections;
using System.Linq;
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using static Revolve.Utility.Resource.AssetBundleHelper;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using SPFX;
using Revolve.ApiResponseData;
using System.Collections.Generic;
using Revolve.ApiModels;
using Core.Data;
using Core.Data.Value;
using Revolve.ModelData;

/// <summary>
/// リザルトパネルコントローラー
/// </summary>
public class ResultController : MonoBehaviour
{
    //------------------------------------------------
    // public
    //------------------------------------------------

    [SerializeField]
    private LifeController[] _lifeControllers;
    /// <summary>
    /// Close disables this button, so a second press cannot start Next again.
    /// </summary>
    public Button uiButton;

    private void Start()
    {
        // The panel hides itself once at start; the subscription below is still created in this
        // same call, and Setup or Next make the object active again later.
        gameObject.SetActive(false);

        // UIControllerのキー情報購読開始
        UIController uiController = UIController.Instance;
        // Take(1) means only the first GameSet state triggers Setup, and TakeUntilDestroy ends the
        // subscription when this object is destroyed.
        uiController.StateProcessAsObservable.Where(x => x.Key == "GameSet").Select(x => x.Jco.GetValue("Result")).Take(1)
                .TakeUntilDestroy(gameObject).Subscribe(x =>
                {
                    Setup();
                }).AddTo(this);
    }

    /// <summary>
    /// Busy flag shared by playResultAnime and Close. While it is true Close returns at once, so
    /// Next runs at most once until Setup clears the flag again.
    /// </summary>
    bool isNext = false;
    public void Setup(bool isForceChange = false)
    {
        isNext = false;
        // With isForceChange the animation is skipped and Close runs immediately; the flag was
        // just cleared, so Close is not blocked.
        if (isForceChange == false){
            // 演出再生
            gameObject.SetActive(true);
            StartCoroutine(playResultAnime());
        } else {
            Close();
        }
    }

    /// <summary>
    /// パネル見た目設定
    /// </summary>
    private IEnumerator playResultAnime()
    {
        // Set before the first yield, so Close is ignored from the moment the coroutine starts
        // until the six-second wait at the end has passed.
        isNext = true;
        var gameResult = SingletonMonoBehaviour<GameEngine>.Instance.GameResult;

        // 相手リセット演出終了まで待つ
        yield return new WaitWhile(() => _lifeControllers.Any(lifeController => lifeController.IsAnimationFlag));
        // This line is reached only once no life controller reports an animation in progress; with
        // an empty array Any() is false and the wait ends at once.
        SingletonMonoBehaviour<BattleInfoView>.Instance.Close();
        // 演出再生
        var resultFlag = gameResult == GameEngine.GameResultEnum.Win;
        // The effect shows the losing side. A win plays lose_enemy with the opponent's icon; any
        // other result, a draw included, plays lose_player with the local side's icon.
        var seffectKey = resultFlag ? "lose_enemy" : "lose_player";
        var controller = resultFlag ? SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op") : SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
        var iconSprite = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/3", controller));
        // SEffectL
        GameObject seffect = null;
        // The load runs as a nested coroutine, and the callback stores the loaded object, so
        // Instantiate below runs only after loading has completed.
        yield return StartCoroutine(Effect.LoadSpfxEffect(seffectKey, (o) =>
        {
            seffect = o;
        }));
        var seffectObject = GameObject.Instantiate(seffect);
        seffectObject.transform.position = Vector3.zero;
        seffectObject.transform.localScale = Vector3.one;
        seffectObject.transform.rotation = Quaternion.identity;
        var seffectInstance = seffectObject.GetComponent<SPFXInstance>();
        seffectInstance.IsAutoRelease = true;
        // The texture slot is swapped only when the sprite was found; otherwise the effect keeps
        // its own texture.
        if (iconSprite != null)
        {
            seffectInstance.SwapTexture("partner_001_001_001_bl", iconSprite.texture);
        }
        seffectInstance.Load();
        seffectInstance.Play();
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_46);
        // 終了まで待つ
        while (seffectObject != null)
        {
            // Polls once per frame until the instantiated effect has been destroyed, which Unity
            // reports as null; the telop only starts after that.
            yield return 0;
        }
        // Telop key and sprite always follow the local side: a win uses telop_win with image index
        // 5, any other result uses telop_lose with index 3.
        var imageKey = gameResult == GameEngine.GameResultEnum.Win ? "telop_win" : "telop_lose";
        var imageController = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
        var imageSprite = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/{1}", imageController, gameResult == GameEngine.GameResultEnum.Win ? 5 : 3));
        // SEffectL
        GameObject resultImage = null;
        yield return StartCoroutine(Effect.LoadSpfxEffect(imageKey, (o) =>
        {
            resultImage = o;
        }));
        var seffectImageObject = GameObject.Instantiate(resultImage);
        seffectImageObject.transform.position = Vector3.zero;
        seffectImageObject.transform.localScale = Vector3.one;
        seffectImageObject.transform.rotation = Quaternion.identity;
        var seffectImageInstance = seffectImageObject.GetComponent<SPFXInstance>();
        seffectImageInstance.IsAutoRelease = true;
        if (imageSprite != null)
        {
            seffectImageInstance.SwapTexture("partner_001_001_001_bl", imageSprite.texture);
        }
        seffectImageInstance.Load();
        seffectImageInstance.Play();
        // BGM is stopped only once the telop starts, so the defeat effect plays over the battle
        // music.
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();

        // ボイス再生
        var cueSheet = SingletonMonoBehaviour<Assets.Revolve.Scripts.Battle.View.PlayerVoice>.Instance.GetCueSheet(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine"));
        // The voice comes from the local controller's cue sheet; a draw plays the Lose voice.
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(gameResult == GameEngine.GameResultEnum.Win ? CRISoundPlayer.VoiceTypeEnum.Win : CRISoundPlayer.VoiceTypeEnum.Lose, cueSheet);

        if (gameResult == GameEngine.GameResultEnum.Win)
        {
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_52);
        }
        // Fixed six-second pause during which Close is still blocked; only after it is isNext
        // cleared.
        yield return new WaitForSeconds(6f);

        isNext = false;
        yield return 0;
    }

    public void Close()
    {
        if(isNext)
        {
            return;
        }

        // Setting the flag before Next keeps repeated calls from running the scene hand-off twice.
        isNext = true;
        uiButton.interactable = false;
        Next();
    }

    private void OnDestroy()
    {
        // Destroying the panel also destroys the Core.Data.Manager singleton, so anything Next or
        // GameContinue reads from the manager has to be read before this object goes away.
        Core.Utility.Singleton<Core.Data.Manager>.Destroy();
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();
    }

    /// <summary>
    /// 勝敗に応じた画面の設定
    /// </summary>
    public void SetResult()
    {

    }

    /// <summary>
    /// リザルト画面に遷移
    /// </summary>
    private void Next()
    {
        // Reactivated because coroutines started from NextScene need an active GameObject.
        gameObject.SetActive(true);

        // The container is created on demand when no instance exists; every line below assumes it
        // is present.
        if (SingletonMonoBehaviour<ResultDataContainer>.Instance == null)
        {
            var obj = new GameObject("ResultDataContainer");
            obj.AddComponent<ResultDataContainer>();
        }

        SingletonMonoBehaviour<ResultDataContainer>.Instance.KeepDestory();
        SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleMode = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode;
        SingletonMonoBehaviour<ResultDataContainer>.Instance.BattlEndType = SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType;
        SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult = SingletonMonoBehaviour<GameEngine>.Instance.GameResult;
                
        // 準備未完了での開始の場合
        if (SingletonMonoBehaviour<GameEngine>.Instance.GameReady)
        {
            // When GameReady is true, the turn count, the log and the mode branches are all
            // skipped. WaitSceneChange then chooses the no-contest scene whatever result is passed
            // here.
            NextScene(GameEngine.GameResultEnum.Lose);
            return;
        }

        // シーズン進行中だったら対戦回数を更新する
        if (Core.Utility.Singleton<Core.Data.Manager>.Instance != null)
        {
            // The turn count is copied only when both the manager and its Game/TurnCount value
            // exist; otherwise BattleTurn keeps whatever it held before.
            var turnObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnCount");

            if (turnObj != null)
            {
                SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleTurn = turnObj.ValueToInteger();
            }
        }

        // ログを変える
        if(SingletonMonoBehaviour<ResultDataContainer>.Instance.GameEngineLog == null){
            // The list is created lazily and then appended to, so engine logs added by earlier
            // calls on the same container are kept.
            SingletonMonoBehaviour<ResultDataContainer>.Instance.GameEngineLog = new List<string>();
        }
        SingletonMonoBehaviour<ResultDataContainer>.Instance.GameEngineLog.Add(SingletonMonoBehaviour<GameEngine>.Instance.GetBattleEngineLog());

        // 戦闘モードで分岐
        switch (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode)
        {
            // A mode not listed in this switch leaves Next without calling NextScene, so no scene
            // change happens.
            case BattleDataContainer.BattleModeEnum.Tutorial:
                ResultSetTutorial();
                break;
            case BattleDataContainer.BattleModeEnum.Single:
                ResultSetSingle();
                break;
            case BattleDataContainer.BattleModeEnum.FreeMatch:
                ResultSetFreeMatch();
                break;
            case BattleDataContainer.BattleModeEnum.RankMatch:
                ResultSetRankMatch();
                break;
            case BattleDataContainer.BattleModeEnum.Room:
                ResultSetRankRoom();
                break;
        }
    }

    /// <summary>
    /// 指定画面へ
    /// </summary>
    /// <param name="gameResult"></param>
    public void NextScene(GameEngine.GameResultEnum gameResult)
    {
        // StartCoroutine needs an active object, hence the SetActive call first.
        gameObject.SetActive(true);
        // The string overloads are used because StopCoroutine(string) only stops coroutines
        // started by name; stopping first keeps a single WaitSceneChange running if NextScene is
        // called again.
        StopCoroutine("WaitSceneChange");
        StartCoroutine("WaitSceneChange", gameResult);
    }

    public void NextScene()
    {
        gameObject.SetActive(true);
        StopCoroutine("WaitSceneChange");
        // Uses the result stored on the engine; the request-failure path in SendGameContinue
        // relies on this overload.
        StartCoroutine("WaitSceneChange", SingletonMonoBehaviour<GameEngine>.Instance.GameResult);
    }

    /// <summary>
    /// 画面遷移コルーチン
    /// </summary>
    private IEnumerator WaitSceneChange(GameEngine.GameResultEnum gameResult)
    {
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();
        // EndSceneLoading is called again every frame while a fade is in progress, and the scene
        // choice waits until IsFading is false.
        FadeSceneTransition.Instance.EndSceneLoading();

        while (FadeSceneTransition.Instance.IsFading.Value)
        {
            FadeSceneTransition.Instance.EndSceneLoading();
            yield return 0;
        }

        // Title is the fallback when neither branch below supplies a scene.
        var nextScene = SceneNameEnum.Title;
        if (SingletonMonoBehaviour<GameEngine>.Instance.GameReady)
        {
            // 準備未完了での開始の場合 ※戦闘エンジン内で結果確定を待った場合に通る場合あり
            var data = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
            if (data != null)
            {
                // No-contest battles take this scene regardless of the gameResult argument.
                nextScene = data.GetNoContestNextSceneNameEnum();
            }
                
        }
        else if (SingletonMonoBehaviour<BattleDataContainer>.Instance != null)
        {
            var data = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

            // Only Win selects the normal next scene; Lose and Draw both select the lose scene.
            // For example, a tutorial always passes Win here, whatever the battle outcome.
            nextScene = gameResult == GameEngine.GameResultEnum.Win ? data.GetNextSceneNameEnum() : data.GetLoseNextSceneNameEnum();
        }

        if((nextScene == SceneNameEnum.Title || nextScene == SceneNameEnum.MultiDebug) && SingletonMonoBehaviour<OutGameDataContainer>.Instance != null)
        {
            
            // Going to Title or MultiDebug clears the container's next scene and window and calls
            // UnKeepDestory on it; any other scene leaves it untouched.
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.ClearNextSceneAndWindow();
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.UnKeepDestory();
        }

        FadeSceneTransition.Instance.FadeChangeScene(nextScene);
        yield return 0;
    }

    /// <summary>
    /// チュートリアルの場合のリザルトシーン設定
    /// </summary>
    private void ResultSetTutorial()
    {
        // Tutorials always take the win path, whatever the real result.
        NextScene(GameEngine.GameResultEnum.Win);
    }

    /// <summary>
    /// ストーリーバトルの場合のリザルトシーン設定
    /// </summary>
    private void ResultSetSingle()
    {
        var result = SingletonMonoBehaviour<GameEngine>.Instance.GameResult;

        // 降参した時と連戦出来ないタイプの時は何もなしで次へ
        if (SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType == GameEngine.ButtleEndTypeEnum.Giveup || SingletonMonoBehaviour<GameEngine>.Instance.BattleData.IsContinuable == false)
        {
            NextScene(result);
            return;
        }

        // A continue is offered only after a draw or loss, and only when the user holds at least
        // one stone of either kind.
        if (result == GameEngine.GameResultEnum.Draw || result == GameEngine.GameResultEnum.Lose)
        {
            var userModelData = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData;
            if (userModelData.StoneFree > 0 || userModelData.StonePayment > 0)
            {
                var useStoneName = string.Empty;
                GameContinueDialog.UseStoneType setUseStoneType = GameContinueDialog.UseStoneType.Free;
                var setStoneCount = 0;
                // Free stones are offered first; paid stones are used only when the free count is
                // zero. For example, StoneFree 0 and StonePayment 3 give the Payment type with a
                // count of 3.
                if (userModelData.StoneFree > 0)
                {
                    useStoneName = "夜光石";
                    setUseStoneType = GameContinueDialog.UseStoneType.Free;
                    setStoneCount = userModelData.StoneFree;
                }
                else
                {
                    useStoneName = "輝石";
                    setUseStoneType = GameContinueDialog.UseStoneType.Payment;
                    setStoneCount = userModelData.StonePayment;
                }

                // コンテニュー確認
                TransitionSystem.openDialog("Dialog/GameContinueDialog", string.Format(R_M.Msg("8_2_5", "敵ライフはそのままで、\n最初から始めることができます。\n{0}を1つ使用してコンテニューしますか？"), useStoneName));
                var dialog = TransitionSystem.GetDialogObject().GetComponent<GameContinueDialog>();
                dialog.GetTitleText().text = R_M.Title("8_2_5", "コンテニュー");
                dialog.SetStoneInfo(setUseStoneType, setStoneCount);
                // Accepting sends the continue request; declining goes on with the real result.
                TransitionSystem.bindDialogPositiveButton(() => {
                    SendGameContinue();
                });
                TransitionSystem.bindDialogNegativeButton(() => {
                    NextScene(result);
                });
            }
            else
            {
                NextScene(result);
            }
        }
        else
        {
            NextScene(result);
        }
    }

    /// <summary>
    /// コンテニュー処理
    /// </summary>
    private void GameContinue()
    {
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();

        // コンテニューしたカウントを進める
        SingletonMonoBehaviour<BattleDataContainer>.Instance.ContinueCount += 1;

        // コンテニュー時にインセットする相手の残りライフ
        int applyEnemyLife = 0;

        // プレイヤーの操作権のタイプによって処理を分岐
        switch (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.Controller)
        {
            // プレイヤーが操作権持ち
            case GameEngine.ControllerType.PlayerOne:
                // The controlling side's life comes from the stored BattleDataContainer value, and
                // the other side's from its current Life in the data manager. A controller value
                // outside these two cases stores nothing and leaves applyEnemyLife at 0.
                SingletonMonoBehaviour<BattleDataContainer>.Instance.ContinuePlayerLifePoint = SingletonMonoBehaviour<BattleDataContainer>.Instance.PlayerLifePoint;
                SingletonMonoBehaviour<BattleDataContainer>.Instance.ContinueEnemyLifePoint = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.ControllerType.PlayerTwo.ToString()).GetValue("Life").ValueToInteger();
                // The value logged as applied is the controlling side's stored life, shown against
                // its current Life.
                applyEnemyLife = SingletonMonoBehaviour<BattleDataContainer>.Instance.PlayerLifePoint;
                break;
            // 敵が操作権持ち
            case GameEngine.ControllerType.PlayerTwo:
                SingletonMonoBehaviour<BattleDataContainer>.Instance.ContinueEnemyLifePoint = SingletonMonoBehaviour<BattleDataContainer>.Instance.EnemyLifePoint;
                SingletonMonoBehaviour<BattleDataContainer>.Instance.ContinuePlayerLifePoint = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.ControllerType.PlayerOne.ToString()).GetValue("Life").ValueToInteger();
                applyEnemyLife = SingletonMonoBehaviour<BattleDataContainer>.Instance.EnemyLifePoint;
                break;
        }

        // ログのインセット
        var operationObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.Controller.ToString());
        // The continue is added to the battle log UI, and the whole log list is then stored on
        // BattleDataContainer before the scene change.
        SingletonMonoBehaviour<BattleLogUI>.Instance.AddValueLog("コンテニュー");
        SingletonMonoBehaviour<BattleLogUI>.Instance.AddLogUiCard(
            new LogUiCard.LogUiCardConf()
            {
                ControllerType = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.Controller,
                CardImageSprite = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/Icon", SingletonMonoBehaviour<GameEngine>.Instance.BattleData.Controller)),
                IconSprite = SingletonMonoBehaviour<BattleLogUI>.Instance.GetIcon(BattleLogUI.LogIconEnum.HpHeal),
                CardNameText = operationObject.GetValue("Name").ValueToString(),
                NowValue = operationObject.GetValue("Life").ValueToInteger(),
                ApplayValue = applyEnemyLife,
                IsVs = false,
                IsIndent = true,
            });

        // ログの内容をインセット
        SingletonMonoBehaviour<BattleDataContainer>.Instance.BattleLogDataList = SingletonMonoBehaviour<BattleLogUI>.Instance.BattleLog;

        // バトルシーンへ飛ぶ
        SingletonMonoBehaviour<BattleDataContainer>.Instance.KeepDestory();
        // The battle scene is loaded directly, bypassing WaitSceneChange and the result scenes.
        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Battle);
    }

    /// <summary>
    /// フリーマッチの場合のリザルトシーン設定
    /// </summary>
    private void ResultSetFreeMatch()
    {
        SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult = SingletonMonoBehaviour<GameEngine>.Instance.GameResult;

        // 詳細データ取得
        if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData != null && SingletonMonoBehaviour<OutGameDataContainer>.Instance != null)
        {
            // If the battle's UserData belongs to someone other than the local user it is taken as
            // the opponent; otherwise EnemyData is. Nothing is stored when UserData or the
            // out-game container is missing.
            SingletonMonoBehaviour<ResultDataContainer>.Instance.EnemyData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.UserId != SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Uid ? SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData : SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData;
        }
        NextScene(SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult);
    }

    /// <summary>
    /// ランキングモードの場合のリザルトシーン設定
    /// </summary>
    private void ResultSetRankMatch()
    {
        SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult = SingletonMonoBehaviour<GameEngine>.Instance.GameResult;

        // 詳細データ取得
        if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData != null && SingletonMonoBehaviour<OutGameDataContainer>.Instance != null)
        {
            // Same opponent choice as in the free-match path.
            SingletonMonoBehaviour<ResultDataContainer>.Instance.EnemyData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.UserId != SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Uid ? SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData :  SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData;
        }
        NextScene(SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult);
    }

    /// <summary>
    /// ランク部屋の場合のリザルトシーン設定
    /// </summary>
    private void ResultSetRankRoom()
    {
        
        SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult = SingletonMonoBehaviour<GameEngine>.Instance.GameResult;

        // 詳細データ取得
        if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData != null && SingletonMonoBehaviour<OutGameDataContainer>.Instance != null)
        {
            // Same opponent choice as in the free-match path.
            SingletonMonoBehaviour<ResultDataContainer>.Instance.EnemyData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.UserId != SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Uid ? SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData :  SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData;
        }

        // 切断の場合は、戦闘モード関わらず、敗北
        if (SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType == GameEngine.ButtleEndTypeEnum.Disconnect)
        {
            // A disconnect skips the rematch prompt and always takes the lose path.
            NextScene(GameEngine.GameResultEnum.Lose);
            return;
        }

        // Only the first answer counts. Yes takes the win path and no takes the lose path, so the
        // player's choice, not the battle result, picks the next scene.
        Assets.Revolve.Scripts.Battle.View.UIController.Instance.BattlePopupAsObservable(R_M.Title("8_2_1", "再戦確認"), R_M.Msg("8_2_1", "再戦しますか？"), "再戦", "退出")
            .Take(1).TakeUntilDestroy(gameObject).Subscribe(x =>
            {
                NextScene(x ? GameEngine.GameResultEnum.Win : GameEngine.GameResultEnum.Lose);
            });
    }

    /// <summary>
    /// コンテニューリクエスト
    /// </summary>
    private void SendGameContinue()
    {
        OutGameDataContainer outGame = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        SessionModel session = outGame.SessionModel;
        JsonApiModel jaModel = Singleton<JsonApiModel>.Instance;

        // The request body carries only the current quest id; authentication comes from the
        // session headers.
        Dictionary<string, string> continueData = new Dictionary<string, string> {
            { "quest_id", outGame.CurrentPlayQuest.QuestId },
        };
        // The continue dialog is replaced by a button-less waiting dialog that stays until the
        // request answers.
        TransitionSystem.closeDialog ();
        TransitionSystem.openDialog("Dialog/NoButtonDialog", "通信中");
        // On failure the "通信中" dialog is closed and the game goes on with the real result
        // instead of continuing.
        jaModel.PostRequest<QuestContinueResponse>("quest/quest_continue", continueData, session.GetHeaderData()).Subscribe (res => {
            TransitionSystem.closeDialog ();
            // Stone counts are overwritten with the server's values before GameContinue reloads
            // the battle.
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StoneFree = res.StoneFree;
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StonePayment = res.StonePayment;
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();

            GameContinue();
        }, err => {
            TransitionSystem.closeDialog ();
            NextScene();
        });
    }
}
