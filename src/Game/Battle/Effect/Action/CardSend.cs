/*
 * Moves cards one at a time between two containers held by the shared data Manager, and tells the
 * client about each move. Processing formats the five argument templates once and then calls
 * CardSendProcess. That method pops one card from the source and places it in the destination, or
 * marks a token card "Remove". It then decrements the remaining count, sends a "Play" message and
 * returns Break with the wait flag set. Each later "Continue" command triggers the next card, so
 * moving N cards takes N round trips. Setup clears both flags, so the next run reformats the
 * templates and starts the count afresh.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Command.Communication;
using Core.Utility;
using System.Linq;
using Debug = UnityEngine.Debug;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// カードを送る関数
    /// </summary>
    public class CardSend : Behavior
    {
        /// <summary>
        /// Raw argument templates as injected; they may hold {0}-style placeholders filled from the
        /// injected accessors.
        /// </summary>
        private string From;
        private string To;
        private string FromLocation;
        private string ToLocation;
        private string Count;

        /// <summary>
        /// Working copies used during a run. WorkCount counts down per moved card, and WorkTo can
        /// be rewritten by the hand-limit redirect.
        /// </summary>
        private string WorkFrom;
        private string WorkTo;
        private string WorkFromLocation;
        private string WorkToLocation;
        private string WorkCount;

        /// <summary>
        /// wait flag.
        /// </summary>
        private bool wait;

        /// <summary>
        /// 初期化済みかどうか.
        /// </summary>
        private bool Init;

        //動的パラメータ格納用
        private List<IAccessor> formatValues;

        /// <summary>
        /// セットアップが起動された時に呼ばれます.
        /// </summary>
        protected override internal void Setup()
        {
            // Clearing Init makes the next Processing call rebuild the Work* fields from the
            // templates, which also restores WorkCount and any WorkTo changed by a redirect.
            wait = false;
            Init = false;
        }

        /// <summary>
        /// アクションが起動された時に呼ばれます.
        /// </summary>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {

            #region 初期化
            //逆変換を行う
            if (!Init)
            {
                // Work* fields are formatted when accessors were injected; otherwise the raw
                // templates are used as they are.
                Init = true;
                if (formatValues != null)
                {
                    WorkFrom = string.Format(this.From, formatValues.ToArray());
                    WorkTo = string.Format(this.To, formatValues.ToArray());
                    WorkFromLocation = string.Format(this.FromLocation, formatValues.ToArray());
                    WorkToLocation = string.Format(this.ToLocation, formatValues.ToArray());
                    WorkCount = string.Format(this.Count, formatValues.ToArray());

                }
                else
                {
                    WorkFrom = this.From;
                    WorkTo = this.To;
                    WorkFromLocation = this.FromLocation;
                    WorkToLocation = this.ToLocation;
                    WorkCount = this.Count;
                }
            }
            #endregion

            var result = ProcessResult.Running;

            // While waiting, a command is read and parsed only if one is queued; a command with
            // any other name is consumed and dropped.
            if (wait)
            {
                //Continueが送られるまで待ちます.
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var jsonRecvData = new JSONCommunicateObject();
                    jsonRecvData.ConvertFromJson(command);
                    //継続受信
                    if (jsonRecvData.name == "Continue")
                    {
                        wait = false;
                        // The Continue reply starts the next card move straight away in the same
                        // call.
                        result = CardSendProcess(param);
                    }
                }
            }
            else
            {
                result = CardSendProcess(param);
            }
            return result;
        }

        /// <summary>
        /// カード移動処理.
        /// </summary>
        /// <param name="param">パラメータ.</param>
        /// <returns>処理結果.</returns>
        private ProcessResult CardSendProcess(ProcessingParam param)
        {
            var result = ProcessResult.Running;

            // WorkCount must be an integer string, since int.Parse throws otherwise. Once it
            // reaches 0 the method returns Running, which ends the action after the last card.
            int count = int.Parse(WorkCount);
            if (count > 0)
            {

                var mgr = Singleton<Manager>.Instance;
                var fromObj = mgr.GetObject(WorkFrom);
                var toObj = mgr.GetObject(WorkTo);
                Object movCard = null;

                // For a source whose last path segment is "Grave", the top of the pile is the last
                // key; for any other container it is the first key.
                bool isDeck = (WorkFrom.Split('/').Last() == "Grave") ? true : false;
                var keys = fromObj.GetObjectKeys();

                //対象にOBJが一つも無い場合は何もせず終了する.
                if (keys.Length <= 0)
                {
                    // An empty source ends the action with Finish even if cards remain to be
                    // counted.
                    return ProcessResult.Finish;
                }

                if (WorkFromLocation == "Top")
                {
                    // Example: with keys [a, b, c], Top pops c from ".../Grave" but pops a from
                    // ".../Hand".
                    movCard = fromObj.PopObject(keys[(isDeck) ? keys.Length - 1 : 0]);
                }
                else if (WorkFromLocation == "Bottom")
                {
                    movCard = fromObj.PopObject(keys[(isDeck) ? 0 : keys.Length - 1]);
                }
                else if (WorkFromLocation == "Random")
                {
                    // Range with int bounds excludes the upper bound, so the index runs from 0 to
                    // keys.Length - 1.
                    var randomIndex = UnityEngine.Random.Range(0, keys.Length);
                    movCard = fromObj.PopObject(keys[randomIndex]);
                }
                else
                {
                    // Any other FromLocation value is used as the key of the card to pop.
                    movCard = fromObj.PopObject(WorkFromLocation);
                }

                if (movCard == null)
                {
                    return ProcessResult.Finish;
                }

                //移動対象がTokenカードならトークンカードだけ消す
                if (movCard.GetObject("System").GetValue("IsToken").ValueToBoolean())
                {
                    // Token cards are only flagged for removal and are not inserted into the
                    // destination; the Play message is still sent for them.
                    movCard.GetValue("CardState").Overwrite(new Core.Data.Value.String("Remove"));
                }
                else
                {
                    //手札の上限値を超えてる場合はGraveに飛ばす
                    string[] toCardTypes = WorkTo.Split('/');
                    var toType = toCardTypes.Last();
                    bool isToDeck = (toType == "Grave") ? true : false;
                    // When a Hand destination already holds five or more cards, the card goes to
                    // Grave instead.
                    if (toType == "Hand" && toObj.ObjectCount >= 5)
                    {
                        // Replace rewrites every "Hand" in the path. Because WorkTo itself
                        // changes, the Play message and any later cards of this run use the Grave
                        // path too.
                        WorkTo = WorkTo.Replace("Hand", "Grave");
                        toType = WorkTo.Split('/').Last();
                        toObj = mgr.GetObject(WorkTo);
                    }

                    // Top means index 0, unless the destination named before any redirect ends in
                    // Grave, where it means the end; Bottom is the reverse. The insert key is the
                    // card's DataId.
                    if (WorkToLocation == "Top")
                    {
                        if (!isToDeck)
                        {
                            toObj.InsertObject(0, movCard.GetValue("DataId").ValueToString(), movCard);
                        }
                        else
                        {
                            toObj.AddObject(movCard.GetValue("DataId").ValueToString(), movCard);
                        }
                    }
                    else if (WorkToLocation == "Bottom")
                    {
                        if (!isToDeck)
                        {
                            toObj.AddObject(movCard.GetValue("DataId").ValueToString(), movCard);
                        }
                        else
                        {
                            toObj.InsertObject(0, movCard.GetValue("DataId").ValueToString(), movCard);
                        }
                    }
                    else if (WorkToLocation == "Random")
                    {
                        // The index runs from 0 to ObjectCount - 1, so Random never appends after
                        // the last card.
                        var index = UnityEngine.Random.Range(0, toObj.ObjectCount);
                        toObj.InsertObject(index, movCard.GetValue("DataId").ValueToString(), movCard);
                    }
                    else
                    {
                        int index;
                        // A numeric ToLocation is used as the insert position; any other value
                        // logs an error and ends with Finish.
                        if (int.TryParse(WorkToLocation, out index))
                        {
                            toObj.InsertObject(index, movCard.GetValue("DataId").ValueToString(), movCard);
                        }
                        else
                        {
                            Debug.LogError("CardMoveError.");
                            return ProcessResult.Finish;
                        }
                    }
                    // CardState becomes the last path segment of the destination actually used,
                    // so a hand-overflow redirect records the Grave segment.
                    movCard.GetValue("CardState").Overwrite(new Core.Data.Value.String(toType));
                }

                //カード移動のメッセージを送信
                var commandObj = new JSONCommunicateObject();
                var id = movCard.GetValue("DataId").ValueToString();
                commandObj.SetName("Play");
                commandObj.SetValue("Prefab", "SendCard");
                commandObj.SetValue("From", string.Format("{0}/{1}", WorkFrom, id));
                commandObj.SetValue("To", string.Format("{0}/{1}",WorkTo, id));

                // The decremented count is stored back as a string so the call after Continue sees
                // it.
                count--;
                WorkCount = count.ToString();

                param.communicator.Send(commandObj.ConvertToJson());

                

                // Break hands control back until the client answers with Continue.
                result = ProcessResult.Break;
                wait = true;
            }

            return result;
        }

        /// <summary>
        /// Only keys present in args overwrite a template; missing ones keep their previous value.
        /// </summary>
        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var tmp = args.GetValue("From");
                if (tmp != null)
                {
                    this.From = tmp.ValueToString();
                }
                tmp = args.GetValue("To");
                if (tmp != null)
                {
                    this.To = tmp.ValueToString();
                }
                tmp = args.GetValue("FromLocation");
                if (tmp != null)
                {
                    this.FromLocation = tmp.ValueToString();
                }
                tmp = args.GetValue("ToLocation");
                if (tmp != null)
                {
                    this.ToLocation = tmp.ValueToString();
                }
                tmp = args.GetValue("Count");
                if (tmp != null)
                {
                    this.Count = tmp.ValueToString();
                }
            }
        }

        /// <summary>
        /// Every injected instance is cast to IAccessor and appended. Injection order fixes which
        /// placeholder index ({0}, {1}, ...) each one fills.
        /// </summary>
        public override void InstanceInjection(string name, object instance)
        {
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }
            this.formatValues.Add((IAccessor)instance);
        }
    }
}
