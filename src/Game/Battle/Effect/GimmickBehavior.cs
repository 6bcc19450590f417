/*
 * Runs a gimmick card's action on demand, outside the normal container flow. Methods that read
 * card data first register this object's locals under Local in the data manager and remove them
 * afterwards, so Local/Card resolves to this gimmick's own card. CheckCondition decides from that
 * card's values, its owner's Grave and System objects and the injected condition whether the
 * gimmick may fire. GimmickSetUp prepares the action and ResetGimmick rewinds it to Ready.
 * RunGimmick then drives it through Playing to Finish, while IsGimmickActive mirrors the active
 * flag into the card's GimmickState value.
 */
using Core.Data.Value;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using UnityEngine;

namespace Game.Battle.Effect
{
    public class GimmickBehavior : SkillBehaviorContainer
    {
        public GimmickBehavior()
        {
        }

        /// <summary>
        /// Backing field for IsGimmickActive; only the private setter changes it.
        /// </summary>
        private bool _isActive = false;

        /// <summary>
        /// ギミックの処理状態
        /// </summary>
        private State gimmickState;

        /// <summary>
        /// このギミックでGimmickStateが使えるかどうか
        /// </summary>
        public bool IsGimmickActive
        {
            get
            {
                return this._isActive;
            }
            private set
            {
                // Each assignment writes the flag into Local/Card's GimmickState, adding a Boolean
                // value there on first use, so Local/Card must resolve.
                this._isActive = value;
                if (this.localValues != null)
                {
                    Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
                }
                var card = Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
                var data = card.GetValue("GimmickState");
                if (data == null)
                {
                    data = new Boolean(this._isActive);
                    card.AddValue("GimmickState", data);
                }
                data.Overwrite(new Boolean(this._isActive));
                if (this.localValues != null)
                {
                    Singleton<Core.Data.Manager>.Instance.Remove("Local");
                }
            }
        }

        /// <summary>
        /// ギミックのキー一致を返す関数
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>成否</returns>
        public bool CheckCardKey(string key)
        {
            // Resolves key while this gimmick's locals are registered. Returns true only when key
            // yields the same card as Local/Card by ==; if either is missing it returns false.
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }
            var card = Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
            var gimmickCard = Singleton<Core.Data.Manager>.Instance.GetObject(key);
            var result = false;
            if (card != null && gimmickCard != null)
            {
                result = card == gimmickCard;
            }

            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }
            return result;
        }

        /// <summary>
        /// BehaviorContainerとの互換性を保つ為のメソッド。スキルの処理は初期化しない
        /// </summary>
        protected override internal void Setup()
        {
            // LocalSetup resets the result and runs BehaviorContainer.Setup, skipping
            // SkillBehaviorContainer.Setup, so the action is set up only by GimmickSetUp.
            this.LocalSetup();
        }

        /// <summary>
        /// ギミックが効果を処理する前の準備をするメソッド
        /// </summary>
        public void GimmickSetUp()
        {
            // Without an action nothing is reset here, including the flags and the state.
            if (this.action != null)
            {
                this.action.Setup();
                // Sets up the action first, then clears GimmickCondition and the active flag, then
                // rewinds the action and returns the state to Ready.
                this.ChangeCardState(false);
                this.IsGimmickActive = false;
                this.ResetGimmick();
            }
        }
        
        public Core.Data.Object FindCard()
        {
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }
            // The returned card reference stays usable after Local is removed again.
            var card = Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }
            return card;
        }

        /// <summary>
        /// ギミックが条件があっているかどうかをチェックするメソッド
        /// </summary>
        /// <returns>チェックの通過状況</returns>
        public bool CheckCondition()
        {
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }
            var card = Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");

            var cardState = card.GetValue("CardState");                 // カードの位置
            var isActive = card.GetValue("IsSetGimmick");               // ギミックが有効かどうか
            var level = card.GetValue("Level");                         // このカードのレベル
            var isSeal = card.GetValue("IsSealGimmick");                // 封じられているか
            var state = card.GetValue("State");                         // ギミックを発動するステート
            var isBreaked = card.GetValue("IsBreakGimmick");            // 破壊されているか
            // HostName must be present; a host of P1 gives the objects P1/Grave and P1/System.
            var hostName = card.GetValue("HostName").ValueToString();
            var grave = Singleton<Core.Data.Manager>.Instance.GetObject(hostName + "/Grave");
            var hostSystem = Singleton<Core.Data.Manager>.Instance.GetObject(hostName + "/System");

            var isLockPlay = false;            // よーいどんで発動できるか
            var lockValue = card.GetObject("System").GetValue("LockPlayGimmick");
            var restrictStockValue = hostSystem.GetValue("RestrictPlayGimmick");
            // Play is allowed only when the card's LockPlayGimmick is at most 0 and the host's
            // RestrictPlayGimmick is at most 0; a lock of 1 blocks it.
            isLockPlay = lockValue.ValueToInteger() <= 0 && !(restrictStockValue.ValueToInteger() > 0);

            var isCharge = false;              // 必要コスト以上墓地に貯まっているか
            // Charged when the grave holds at least Level objects, so level 3 needs 3 or more. A
            // positive level also requires the host's RestrictCharge to be at most 0, while level
            // 0 skips that check.
            isCharge = level != null && grave != null && level.ValueToInteger() <= grave.ObjectCount;
            if (isCharge && level.ValueToInteger() > 0)
            {
                var restrictStockValueInChargeIf = hostSystem.GetValue("RestrictCharge");
                isCharge = restrictStockValueInChargeIf.ValueToInteger() <= 0;
            }

            var result = false;
            // Any missing value among these makes the check fail.
            if (cardState != null && isActive != null && level != null && grave != null && isSeal != null && state != null && isBreaked != null)
            {
                string gimmickState = state.ValueToString();
                bool sealedState = gimmickState == "BreakGimmick";
                // Two routes qualify. One is a sealed gimmick lying broken in the Grave whose
                // State is BreakGimmick. The other is a card in the Gimmick zone whose
                // IsSetGimmick is false.
                if ((isSeal.ValueToBoolean() && sealedState && cardState.ValueToString() == "Grave" && isBreaked.ValueToBoolean()) ||
                    (cardState.ValueToString() == "Gimmick" && isActive.ValueToBoolean() == false))
                {
                    // The sealed route does not need the grave charge. With no condition module
                    // the result stays false.
                    if (isLockPlay && (isCharge || (isSeal.ValueToBoolean() && sealedState)))
                    {
                        if (this.condition != null)
                        {
                            result = this.condition.Check();
                        }
                    }
                }
            }

            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }
            return result;
        }

        /// <summary>
        /// 現在のカードの委譲先を変えるメソッド
        /// </summary>
        public void ChangeCardState(bool state)
        {
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }
            var card = Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
            // GimmickCondition is added as a Boolean on first use and overwritten afterwards.
            var data = card.GetValue("GimmickCondition");
            if (data == null)
            {
                data = new Boolean(state);
                card.AddValue("GimmickCondition", data);
            }
            data.Overwrite(new Boolean(state));

            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }
        }

        /// <summary>
        /// 現在の状態を返すメソッド
        /// </summary>
        /// <returns>ギミック状態</returns>
        public State GimmickState()
        {
            return this.gimmickState;
        }

        /// <summary>
        /// ギミックの状態をリセットするメソッド
        /// </summary>
        public void ResetGimmick()
        {
            // Rewinds the action and marks the gimmick Ready for the next RunGimmick; action must
            // be set.
            this.action.Reset();
            this.gimmickState = State.Ready;
        }

        /// <summary>
        /// ギミックを準備し、有効状態にするメソッド
        /// </summary>
        public void SetActiveGimmick()
        {
            // When an action exists, GimmickSetUp has just cleared the flag, so it is set back to
            // true here and GimmickState becomes true.
            this.GimmickSetUp();
            if (!this.IsGimmickActive)
            {
                this.IsGimmickActive = true;
            }
        }

        /// <summary>
        /// このギミックを実行するメソッド
        /// </summary>
        /// <param name="param">処理過程で使用するパラメータ</param>
        /// <returns>ギミック状態</returns>
        public State RunGimmick(ProcessingParam param)
        {
            // The first call after a reset moves Ready to Playing and marks the gimmick active.
            if (this.gimmickState == State.Ready)
            {
                if (!this.IsGimmickActive) { this.IsGimmickActive = true; }
                this.gimmickState = State.Playing;
            }
            
            if (this.gimmickState == State.Playing)
            {
                // The action runs once per call while it returns Break, as a behavior waiting for
                // a command does. After that the state stays Finish until ResetGimmick.
                if(this.ProcessingGimmick(param) != ProcessResult.Break)
                {
                    // Running or Finish ends the run: the active flag is cleared and the state
                    // becomes Finish.
                    this.IsGimmickActive = false;
                    this.gimmickState = State.Finish;
                }
            }

            return this.gimmickState;
        }

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            // Normal container flow runs only the child behaviors; the action runs through
            // RunGimmick and ProcessingGimmick.
            return this.ContainerProcessing(param);
        }

        public ProcessResult ProcessingGimmick(ProcessingParam param)
        {
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }
            // Without an action the result is Running, which RunGimmick treats as the end of the
            // run.
            ProcessResult result = ProcessResult.Running;
            if (this.action != null)
            {
                result = this.action.Processing(param);
            }
            if (this.localValues != null && result != ProcessResult.Running)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }
            return result;
        }
    }
}
