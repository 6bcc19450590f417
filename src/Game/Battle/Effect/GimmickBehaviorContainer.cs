/*
 * Holds GimmickBehavior children and routes calls either to all of them or to one chosen by key. A
 * key selects the first child whose own card equals the object the key resolves to, through
 * CheckCardKey. RunGimmick records the running card in a global RunGimmick object in the data
 * manager, so later calls keep driving that same gimmick whatever key they pass. The record is
 * removed once the run reports Finish. The casts throw if a child is not a GimmickBehavior.
 */
using Core.Data;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using System.Collections.Generic;

namespace Game.Battle.Effect
{
    public class GimmickBehaviorContainer : LocalBehaviorContainer
    {
        public GimmickBehaviorContainer() : base()
        {
        }
        
        /// <summary>
        /// 条件を確認するメソッド
        /// </summary>
        /// <returns>ギミックと条件が入ったディクショナリ</returns>
        public Dictionary<GimmickBehavior, bool> CheckCondition()
        {
            // Maps each child instance to its current CheckCondition result.
            var result = new Dictionary<GimmickBehavior, bool>();

            for (var i = 0; i < this.behaviors.Count; ++i)
            {
                var gimmick = (GimmickBehavior)this.behaviors[i];
                result.Add(gimmick, gimmick.CheckCondition());
            }
            return result;
        }

        /// <summary>
        /// ギミックのデータの委譲先を変えるメソッド
        /// </summary>
        /// <param name="state">委譲先がフィールドかどうかを表すフラグ</param>
        public void ChangeCardState(bool state)
        {
            for (var i = 0; i < this.behaviors.Count; ++i)
            {
                ((GimmickBehavior)this.behaviors[i]).ChangeCardState(state);
            }
        }

        /// <summary>
        /// このコンテナに設定されているギミックの状態をリセットするメソッド
        /// </summary>
        public void ResetGimmick()
        {
            for(var i = 0; i < this.behaviors.Count; ++i)
            {
                ((GimmickBehavior)this.behaviors[i]).ResetGimmick();
            }
        }

        /// <summary>
        /// このコンテナに設定されているギミックの状態を、キーを用いてリセットさせるメソッド
        /// </summary>
        /// <param name="Key">CardIDとcardStateを組み合わせたストリング</param>
        public void ResetGimmick(string Key)
        {
            // Only the first matching gimmick is reset.
            GimmickBehavior gimmick = (GimmickBehavior)this.behaviors.Find(x => ((GimmickBehavior)x).CheckCardKey(Key));
            if (gimmick != null)
            {
                gimmick.ResetGimmick();
            }
        }

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            if (this.localValues != null)
            {
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }

            var result = ProcessResult.Running;

            // Children run in order from behaviorIndex, which persists between calls. Running
            // advances to the next child, and Break stops so the same child resumes next time.
            // Finish moves the index past the end so the rest are skipped. With three children and
            // the second returning Break, the next call restarts at index 1.
            while (this.behaviorIndex < this.behaviors.Count)
            {
                result = this.behaviors[this.behaviorIndex].Processing(param);
                if (result == ProcessResult.Running)
                {
                    ++this.behaviorIndex;
                }
                else
                {
                    if (result == ProcessResult.Finish)
                    {
                        this.behaviorIndex = this.behaviors.Count;
                    }
                    break;
                }
            }

            if (this.localValues != null && result != ProcessResult.Running)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }

            return result;
        }

        private GimmickBehavior GetGimmickBehavior(string key)
        {
            Core.Data.Object runGimmick = Singleton<Core.Data.Manager>.Instance.GetObject("RunGimmick");
            GimmickBehavior behavior = null;
            // On the first call the key picks the gimmick, and its card is stored as
            // RunGimmick/RunCard. Later calls ignore the key and find the gimmick whose FindCard
            // equals that stored card. If the key matches nothing, no record is made.
            if (runGimmick == null)
            {
                behavior = (GimmickBehavior)this.behaviors.Find(x => ((GimmickBehavior)x).CheckCardKey(key));
                if (behavior != null)
                {
                    runGimmick = new Core.Data.Object();
                    Singleton<Core.Data.Manager>.Instance.Set("RunGimmick", runGimmick);
                    runGimmick.AddObject("RunCard", behavior.FindCard());
                }
            }
            else
            {
                Core.Data.Object card = runGimmick.GetObject("RunCard");
                if (card != null)
                {
                    behavior = (GimmickBehavior)this.behaviors.Find(x => ((GimmickBehavior)x).FindCard() == card);
                    
                }
            }
            return behavior;
        }

        public void SetActiveGimmick(string key)
        {
            GimmickBehavior behavior = (GimmickBehavior)this.behaviors.Find(x => ((GimmickBehavior)x).CheckCardKey(key));
            if (behavior != null)
            {
                behavior.SetActiveGimmick();
            }
        }

        public State RunGimmick(string key, ProcessingParam param)
        {
            GimmickBehavior gimmick = this.GetGimmickBehavior(key);
            // No matching gimmick counts as Finish, which also clears the RunGimmick record.
            State state = State.Finish;
            if (gimmick != null)
            {
                state = gimmick.RunGimmick(param);
            }
            
            if(state == State.Finish)
            {
                Singleton<Core.Data.Manager>.Instance.Remove("RunGimmick");
            }
            return state;
        }

        public State GimmickState(string key)
        {
            GimmickBehavior gimmick = (GimmickBehavior)this.behaviors.Find(x => ((GimmickBehavior)x).CheckCardKey(key));
            if (gimmick != null)
            {
                return gimmick.GimmickState();
            }
            // An unmatched key reports Ready.
            return State.Ready;
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
            switch (name)
            {
                // Local supplies the locals; every other name is added as a gimmick child.
                case "Local":
                    this.localValues = (Core.Data.Object)instance;
                    break;

                default:
                    this.Add((GimmickBehavior)instance);
                    break;
            }
        }

        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
        }
    }
}
