/*
 * Runs one card summon as a staged behavior that is driven by repeated Processing calls. On the
 * first call it reads its parameters from the shared "CardSummoningTemp" object. It first sends a
 * StartSummoning play message and waits for a "Continue" command. In the Summon state it moves the
 * card named by Key into the target player's Anima or Gimmick area, after checking the area limit
 * and either the charge cost or the gimmick slots. When a charge is owed it hands control to a
 * "Charge" process, and on the next call it sends the Summoning play message.
 */
namespace Game.Battle
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Core.Data;
  using Core.DependencyInjection;
  using Core.Process;
  using Game.Battle.Effect;
  using Revolve.Utility.MonoBehaviour;
  using UnityEngine;
  using Value = Core.Data.Value;

  /// <summary>
  /// カード召喚
  /// </summary>
  public class CardSummoning : Behavior
  {
    /// <summary>
    /// カード召喚状態
    /// </summary>
    private enum summonState
    {
      /// <summary>
      /// 召喚開始
      /// </summary>
      StartSummon,

      /// <summary>
      /// 召喚
      /// </summary>
      Summon,

      /// <summary>
      /// 召喚終了
      /// </summary>
      EndSummon
    }

    /// <summary>
    /// 召喚するカード辞書キー
    /// </summary>
    private string setKey;

    /// <summary>
    /// カード召喚タイプ
    /// </summary>
    private string setType;

    /// <summary>
    /// 召喚を行うプレイヤー
    /// </summary>
    private string player;

    /// <summary>
    /// 召喚先のプレイヤー
    /// </summary>
    private string toplayer;

    /// <summary>
    /// 召喚先の領域
    /// </summary>
    private string ToPosition;

    /// <summary>
    /// ゲージを使用するかどうか
    /// </summary>
    private bool useChage = true;

    /// <summary>
    /// 召喚の回数
    /// </summary>
    private int Count = 1;

    /// <summary>
    /// 特殊召喚  フィールドに領域があるかどうかを判定しない
    /// </summary>
    private bool specialSet;

    /// <summary>
    /// 待機中判定
    /// </summary>
    private bool isWait;

    /// <summary>
    /// コストを支払ったかどうか
    /// </summary>
    private bool ChageWait;

    /// <summary>
    /// 初期化判定
    /// </summary>
    private bool isInit;

    /// <summary>
    /// 処理の状態
    /// </summary>
    private summonState state;

    #region Behavior override methods

    /// <summary>
    /// 振る舞いの開始処理
    /// </summary>
    protected internal override void Setup()
    {
      // Setup resets only state and isInit, so the next run reads CardSummoningTemp again, while
      // Count, ChageWait and isWait keep their values.
      this.state = summonState.StartSummon;
      this.isInit = false;
      base.Setup();
    }

    /// <summary>
    /// 処理実行
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    protected internal override ProcessResult Processing(ProcessingParam param)
    {
      // 初期化
      if (!this.isInit)
      {
        // 初期化判定をオン
        this.isInit = true;
        // The parameter object must exist before this behavior runs; if it is missing, the call
        // logs an error and ends with Finish while state stays at StartSummon.
        Core.Data.Object temp = Manager.Instance.GetObject("CardSummoningTemp");
        if (temp == null)
        {
          Debug.LogError("CardSummoningTemp Error.");
          return ProcessResult.Finish;
        }

        // 召喚カードのキー取得
        var val = temp.GetValue("Key");
        // Every key below is optional: a missing value keeps the field's current value, so
        // useChage stays true and specialSet stays false unless they are given.
        if (val != null)
        {
          this.setKey = val.ValueToString();
        }

        // 召喚タイプ取得
        val = temp.GetValue("Type");
        if (val != null)
        {
          this.setType = val.ValueToString();
        }

        // 召喚を行うプレイヤー取得
        val = temp.GetValue("Player");
        if (val != null)
        {
          this.player = val.ValueToString();
        }

        // 召喚対象のプレイヤー取得
        val = temp.GetValue("ToPlayer");
        if (val != null)
        {
          this.toplayer = val.ValueToString();
        }

        // コスト支払い判定の取得
        val = temp.GetValue("UseChage");
        if (val != null)
        {
          this.useChage = val.ValueToBoolean();
        }

        // 召喚先の取得
        val = temp.GetValue("ToPosition");
        if (val != null)
        {
          this.ToPosition = val.ValueToString();
        }

        // 特殊召喚かどうか取得
        val = temp.GetValue("SpecialSet");
        if (val != null)
        {
          this.specialSet = val.ValueToBoolean();
        }
      }

      ProcessResult result = ProcessResult.Running;

      // コスト支払い後実行判定
      if (this.ChageWait)
      {
        // When control comes back after the Charge process, ChageWait is still true, so the call
        // skips command and state handling and sends the Summoning message, which clears the flag.
        return this.UISummoning(param);
      }

      // 通信を終了する状態の場合
      if (this.isWait && param.communicator.HasCommand)
      {
        // GetCommand takes the pending command, so a command other than Continue is consumed and
        // dropped while waiting.
        string commandClone = param.communicator.GetCommand();
        Core.Command.Communication.JSONCommunicateObject data = new Core.Command.Communication.JSONCommunicateObject();
        data.ConvertFromJson(commandClone);

        if (data.name == "Continue")
        {
          this.isWait = false;
          // Incrementing steps StartSummon to Summon and Summon to EndSummon, and the switch below
          // runs the new state in this same call.
          this.state++;
        }
      }

      // 状態正しい行動
      switch (this.state)
      {
        case summonState.StartSummon:
          this.isWait = true;
          result = this.UIStartSummoning(param);
          break;
        case summonState.Summon:
          result = this.SummonProcess(param);
          break;
        case summonState.EndSummon:
          // EndSummon reuses SummonProcess: Count has already reached 0 during the Summon pass, so
          // it does nothing and returns Running.
          result = this.SummonProcess(param);
          break;
      }

      return result;
    }

    #endregion

    /// <summary>
    /// 召喚処理
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    private ProcessResult SummonProcess(ProcessingParam param)
    {
      ProcessResult result = ProcessResult.Running;

      // 召喚回数が0より大きくて
      if (this.Count > 0)
      {
        // Count is lowered before any check, so with the default of 1 a refused summon still uses
        // up the single attempt, and later passes return Running.
        this.Count--;

        // 召喚を行うデータ取得
        var setKeys = this.setKey.Split('/');
        // Key needs at least two slash segments. For example, "PlayerOne/Hand/C12" gives the
        // container "PlayerOne/Hand" and the card "C12"; with more segments, the middle ones are
        // skipped.
        Core.Data.Object cardsObj = Manager.Instance.GetObject(setKeys[0] + "/" + setKeys[1]);
        Core.Data.Object cardObj = cardsObj.GetObject(setKeys[setKeys.Length - 1]);

        // 墓地と移動先のオブジェクトデータ
        Core.Data.Object graves = Manager.Instance.GetObject(this.player + "/Grave");
        // The area comes from toplayer, but the limit and the grave come from player. For example,
        // player PlayerOne, toplayer PlayerTwo and type Anima read "PlayerTwo/Anima" and
        // "PlayerOne/AnimaCnt".
        var stateObj = Manager.Instance.GetObject(string.Format("{0}/{1}", this.toplayer, this.setType));

        // カードの制限数取得
        var cardMaxVal = Manager.Instance.GetValue(string.Format("{0}/{1}Cnt", this.player, this.setType));

        // カードの制限数を超えていないか
        if (stateObj.ObjectCount >= cardMaxVal.ValueToInteger())
        {
          // The area is full when its count reaches the limit, for example 3 cards with a limit of
          // 3. The local player, matched by controller type name, gets a Notice, and the other
          // side is told to wait 0.1 with isWait set.
          if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString() == this.player)
          {
            var jsonData = new Core.Command.Communication.JSONCommunicateObject();
            jsonData.SetName("State");
            jsonData.SetValue("Name", "Notice");
            param.communicator.Send(jsonData.ConvertToJson());
          }
          else
          {
            this.isWait = true;
            var jsonData = new Core.Command.Communication.JSONCommunicateObject();
            jsonData.SetName("State");
            jsonData.SetValue("Name", "Wait");
            jsonData.SetValue("Time", "0.1");
            param.communicator.Send(jsonData.ConvertToJson());

            result = ProcessResult.Break;
          }


          return ProcessResult.Break;
        }

        // CurAtkCount is refilled before the cost check, so it changes even when the summon is
        // refused. The Level must not exceed the object count of the player's Grave (for example,
        // Level 3 needs at least 3) unless useChage is false.
        if (this.setType == "Anima")
        {
          // 残りの攻撃回数をMAXにする
          cardObj.GetValue("CurAtkCount").Overwrite(cardObj.GetValue("AtkCount"));

          // カードの残りのチャージ数
          var level = cardObj.GetValue("Level").ValueToInteger();

          // レベルに合わせてチャージ領域に必要なチャージがあるか調べる
          if (level <= graves.ObjectCount || !this.useChage)
          {
            // 出す、成功
            cardObj.GetValue("CardState").Overwrite(new Value.String("Anima"));

            // The card is stored in the area under its DataId, not under the key segment it had in
            // its source container.
            stateObj.AddObject(cardObj.GetValue("DataId").ValueToString(), cardObj);

            // 召喚効果があったら最優先実行処理に
            var playerVal = cardObj.GetValue("SkillPlayer");
            // When SkillPlayer names a controller, that controller's skill list is searched for
            // the first behavior whose local Card has this card's DataId.
            if (playerVal != null && !string.IsNullOrEmpty(playerVal.ValueToString()))
            {
              var os = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(playerVal.ValueToString());
              var skillProcess = SkillProcess.Skills[os];
              var skillBehaviorLists = skillProcess.GetBehaviorList();
              Game.Battle.Effect.BehaviorContainer processTemp = null;
              foreach (Game.Battle.Effect.BehaviorContainer behavior in skillBehaviorLists)
              {
                var tempCard = behavior.GetLocalObject("Card");
                if (tempCard == null)
                {
                  continue;
                }

                var skillData = tempCard.GetValue("DataId").ValueToString();
                var summinData = cardObj.GetValue("DataId").ValueToString();
                if (skillData != summinData)
                {
                  continue;
                }

                processTemp = behavior;

                break;
              }

              // The match is removed and then added again, which changes its place in the skill
              // list; if nothing matches, the list is left as it is.
              if (processTemp != null)
              {
                skillProcess.Remove(processTemp);
                skillProcess.Add(processTemp);
              }
            }

            // The "Summoning" state stays on the card until CardSummoningEnd clears it.
            cardObj.GetValue("State").Overwrite(new Value.String("Summoning"));

            // 召喚先が移動場所じゃなかったら
            if (setKeys[0] != "Game")
            {
              // 移動したものをもとの場所から削除
              cardsObj.RemoveObject(setKeys[setKeys.Length - 1]);
            }

            // コストが必要なら処理
            if (level > 0 && this.useChage)
            {
              // Level becomes the Count for the Charge process; for example, Level 2 is passed as
              // "2". Break hands control to that process, and ChageWait routes the next call to
              // UISummoning.
              param.nextProcess = "Charge";
              param.args = new ArgumentsContainer();
              var args = new Arguments();
              args.Add("Count", "int", cardObj.GetValue("Level").ValueToString());
              args.Add("Player", "string", this.player);
              param.args.Set("Charge", args);
              this.ChageWait = true;
              result = ProcessResult.Break;
            }
            else
            {
              // A Level 0 card or a summon without charge skips the Charge process.
              result = this.UISummoning(param);
            }
          }
          else if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString() == this.player)
          {
            // A refused Anima summon on the local side sends a notice and returns Running without
            // setting isWait.
            var jsonData = new Core.Command.Communication.JSONCommunicateObject();
            jsonData.SetName("State");
            jsonData.SetValue("Name", "Notice");
            param.communicator.Send(jsonData.ConvertToJson());
            result = ProcessResult.Running;
          }
          else
          {
            // On the other side isWait is set, so a later Continue moves the state on to
            // EndSummon.
            this.isWait = true;
            var jsonData = new Core.Command.Communication.JSONCommunicateObject();
            jsonData.SetName("State");
            jsonData.SetValue("Name", "LoadingWait");
            jsonData.SetValue("Time", "0.1");
            param.communicator.Send(jsonData.ConvertToJson());
            result = ProcessResult.Break;
          }
        }
        else if (this.setType == "Gimmick")
        {
          // セットしたギミック領域数
          var val = Manager.Instance.GetValue(this.player + "/CurGmkSetCnt");
          // ギミック領域のマックス数
          var gmkLV = Manager.Instance.GetValue(this.player + "/GmkSetCnt");

          // ギミック領域のマックス数がセットされているギミック領域数より多いか
          if (val.ValueToInteger() < gmkLV.ValueToInteger() || this.specialSet == true)
          {
            // 出す
            cardObj.GetValue("CardState").Overwrite(new Value.String("Gimmick"));

            // ギミックかどうか
            cardObj.GetValue("IsSetGimmick").Overwrite(new Value.Boolean(true));

            // セットしたギミック領域数+1
            stateObj.AddObject(cardObj.GetValue("DataId").ValueToString(), cardObj);
            // A card whose key starts with "Game" stays in its source container; a card from any
            // other source is removed from it once placed.
            if (setKeys[0] != "Game")
            {
              // 移動したものをもとの場所から削除
              cardsObj.RemoveObject(setKeys[setKeys.Length - 1]);
            }

            // Placement needs CurGmkSetCnt below GmkSetCnt, for example 1 of 2, which then becomes
            // 2; a special set skips that check and leaves the count unchanged.
            if (!this.specialSet)
            {
              Manager.Instance.GetValue(this.player + "/CurGmkSetCnt").Overwrite(val + (Core.Data.Value.Object)new Value.Integer(1));
            }
          }

          // The Summoning message is sent whether or not the gimmick was placed.
          result = this.UISummoning(param);
        }
        else
        {
          // 想定されていない状況
          return ProcessResult.Finish;
        }
      }

      return result;
    }

    /// <summary>
    /// 召喚演出開始
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    private ProcessResult UIStartSummoning(ProcessingParam param)
    {
      // コストチェックをオフ
      this.ChageWait = false;

      // UIを制御するようのデータを設定
      var jsonData = new Core.Command.Communication.JSONCommunicateObject();
      jsonData.SetName("Play");
      jsonData.SetValue("Prefab", "StartSummoning");
      jsonData.SetValue("Type", setType);

      jsonData.SetValue("Time", "0.5");
      jsonData.SetValue("ToPosition", this.ToPosition);
      jsonData.SetValue("Key", setKey);

      param.communicator.Send(jsonData.ConvertToJson());

      this.isWait = true;

      // 処理を完了し終了
      return ProcessResult.Break;
    }

    /// <summary>
    /// 召喚演出
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    private ProcessResult UISummoning(ProcessingParam param)
    {
      // Only the last key segment is used, giving the card's new path: for example, toplayer
      // PlayerTwo, type Anima and a key ending in C12 give "PlayerTwo/Anima/C12".
      var setKeys = this.setKey.Split('/');

      // コストをかけて出したかのチェックをオフ
      this.ChageWait = false;

      // UIを制御するようのデータを設定
      var jsonData = new Core.Command.Communication.JSONCommunicateObject();
      jsonData.SetName("Play");
      jsonData.SetValue("Prefab", "Summoning");
      jsonData.SetValue("Type", this.setType);
      jsonData.SetValue("Time", "0.5");
      jsonData.SetValue("ToPosition", this.ToPosition);
      jsonData.SetValue("Key", string.Format("{0}/{1}/{2}", this.toplayer, this.setType, setKeys.Last()));
      param.communicator.Send(jsonData.ConvertToJson());

      // With isWait set, the next Continue turns Summon into EndSummon.
      this.isWait = true;

      // 処理を完了し終了
      return ProcessResult.Break;
    }
  }
}
