/*
 * Shows an action panel for a card picked from the hand and turns the player's choice into a
 * message for the communicator. Start hides the panel and subscribes to the UI controller. A
 * non-empty key from the hand-selection stream opens the panel through Setup, and a Turn or
 * TurnEnd state closes it. Setup stores the key and enables the three buttons from the owner's
 * counters in the data manager. The button handlers read that stored key, so Setup must run before
 * any of them, and each handler closes the panel after sending.
 */
using UnityEngine;
using UnityEngine.UI;

using Core.Data;
using Core.Command.Communication;

using Revolve.Utility.MonoBehaviour;
using Assets.Revolve.Scripts.Battle.View;

using UniRx;

/// <summary>
/// 手札を選択したときにコールされるたコントローラ
/// </summary>
public class SelectHandController : MonoBehaviour
{
    #region プロパティ
    /// <summary>
    /// カード
    /// </summary>
    [SerializeField]
    private BattleUiCardController _card;

    /// <summary>
    /// 陽霊セットボタン
    /// </summary>
    [SerializeField]
    private Button _animaSetButton;

    /// <summary>
    /// ギミックセットボタン
    /// </summary>
    [SerializeField]
    private Button _GimmickSetButton;

    /// <summary>
    /// 素材化ボタン
    /// </summary>
    [SerializeField]
    private Button _sendMaterialButton;

    /// <summary>
    /// 表示しているカードのキー
    /// </summary>
    private string Key;
    #endregion

    #region メソッド
    /// <summary>
    /// UniRx subscriptions keep firing while the object is inactive, so hiding the panel here does
    /// not stop Setup from reopening it.
    /// </summary>
    void Start()
    {
        // 初めは表示しない
        gameObject.SetActive(false);

        var uiController = UIController.Instance;

        // Any Turn or TurnEnd state hides the panel, so an open choice is dismissed when the turn
        // state changes.
        uiController.StateProcessAsObservable
            .Where(x => x.Key == "Turn" || x.Key == "TurnEnd")
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => Close())
            .AddTo(this);

        // Empty or null keys are dropped. Setup then enables each button from the card owner's
        // data. The anima button needs at least as many grave cards as the card's level, a level
        // or RestrictCharge of zero or less, fewer anima than AnimaCnt, and a LockPlayAnima of
        // zero or less on the card; for example, level 2 with one grave card stays disabled. The
        // gimmick button needs room under GimmickCnt and CurGmkSetCnt below GmkSetCnt. The
        // material button needs CurDiscardSetCnt above zero.
        uiController.SelectHandAsObservable
            .Where(x => !string.IsNullOrEmpty(x))
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => Setup(x))
            .AddTo(this);
    }

    /// <summary>
    /// 閉じるボタンを押したときにコールされるメソッド
    /// </summary>
    public void CloseButton()
    {
        // Reuses Close so the button and the turn-state subscription hide the panel the same way.
        Close();
    }

    /// <summary>
    /// 閉じるときにコールされるメソッド
    /// </summary>
    public void Close()
    {
        // Only deactivates; the stored Key stays until the next Setup overwrites it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="key">カードのキー</param>
    public void Setup(string key)
    {
        // データマネージャー
        var dataManager = Manager.Instance;
        // カードオブジェクト
        var obj = dataManager.GetObject(key);

        // 有効にする
        gameObject.SetActive(true);

        // カードを表示する
        _card.Setup(obj, key);

        // キーを保存する
        Key = key;

        // カードのレベル
        var level = obj.GetValue("Level").ValueToInteger();
        // 所有者
        var host = obj.GetValue("HostName").ValueToString();
        // 陽霊オブジェクト
        var anima = dataManager.GetObject(host + "/Anima");
        // ギミックオブジェクト
        var gimmick = dataManager.GetObject(host + "/Gimmick");
        // 墓地オブジェクト
        var grave = dataManager.GetObject(host + "/Grave");
        // 陽霊上限値オブジェクト
        var animaCnt = dataManager.GetValue(host + "/AnimaCnt");
        // ギミック上限値オブジェクト
        var gimmick_cnt = dataManager.GetValue(host + "/GimmickCnt");
        // 陽霊の設置を禁止されていないか
        var isPlayAnima = (obj.GetObject("System").GetValue("LockPlayAnima").ValueToInteger() <= 0);
        // システムオブジェクト
        var system = dataManager.GetObject(host + "/System");
        // 陽霊ブーストさせられるか
        var isCharge = ((level <= 0) ? true : system.GetValue("RestrictCharge").ValueToInteger() <= 0);
        // 現在破棄させられる回数
        var discardCnt = dataManager.GetValue(host + "/CurDiscardSetCnt");
        // 現在ギミックを設置させられる回数
        var curGmkSetCnt = dataManager.GetValue(host + "/CurGmkSetCnt");
        // ギミックを設置させられる回数
        var gmkSetCnt = dataManager.GetValue(host + "/GmkSetCnt");

        // 陽霊ボタンを押せるかチェックする
        _animaSetButton.interactable = (grave.ObjectCount >= level && isCharge && anima.ObjectCount < animaCnt.ValueToInteger() && isPlayAnima);

        // ギミックボタンを押せるかチェックする
        _GimmickSetButton.interactable = (gimmick.ObjectCount < gimmick_cnt.ValueToInteger() && curGmkSetCnt.ValueToInteger() < gmkSetCnt.ValueToInteger());

        // 素材化ボタンを押せるかチェックする
        _sendMaterialButton.interactable = (discardCnt.ValueToInteger() > 0);
    }

    /// <summary>
    /// Sends a PreSet request rather than Set, and first clears the UI controller's TurnEndState
    /// flag.
    /// </summary>
    public void SetAnima()
    {
        // 陽霊セットボタンを押した
        UIController.Instance.TurnEndState = false;

        // Key is the one stored by the last Setup; Player, ToPlayer and Host all carry the same
        // string, this client's controller type for "Mine".
        JSONCommunicateObject jco = new JSONCommunicateObject();
        jco.SetName("PreSet");
        jco.SetValue("Type", "Anima");
        jco.SetValue("Key", Key);
        jco.SetValue("Player", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        jco.SetValue("ToPlayer", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        // The flag is sent as the string "true", not as a boolean.
        jco.SetValue("UseChage", "true");
        jco.SetValue("Host", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        // The panel closes right after sending, without waiting for a reply.
        UIController.Instance.Communicator.Send(jco.ConvertToJson());

        // 選択肢を閉じる
        Close();
    }

    /// <summary>
    /// ギミックセットボタンが押されたとき
    /// </summary>
    public void SetGimmick()
    {
        // ギミックセットボタンを押した
        JSONCommunicateObject jco = new JSONCommunicateObject();
        // Unlike SetAnima, this sends Set directly and leaves TurnEndState unchanged.
        jco.SetName("Set");
        jco.SetValue("Type", "Gimmick");
        jco.SetValue("Key", Key);
        jco.SetValue("Player", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        jco.SetValue("ToPlayer", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        UIController.Instance.Communicator.Send(jco.ConvertToJson());

        // 選択肢を閉じる
        Close();
    }

    /// <summary>
    /// 素材化ボタンが押されたとき
    /// </summary>
    public void SendMaterial()
    {
        // 素材化ボタン押した
        JSONCommunicateObject jco = new JSONCommunicateObject();
        // There is no Type field here; the message name alone names the action, and Player and
        // ToPlayer are both this client.
        jco.SetName("SendMaterial");
        jco.SetValue("Key", Key);
        jco.SetValue("Player", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        jco.SetValue("ToPlayer", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        UIController.Instance.Communicator.Send(jco.ConvertToJson());

        // 選択肢を閉じる
        Close();
    }
    #endregion
}
