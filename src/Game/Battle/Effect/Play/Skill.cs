/*
 * Delegates Setup, Cleanup and Processing to a skill behavior that the skill factory builds from
 * the XmlId argument. If the factory already knows the id, the skill is generated at once.
 * Otherwise the asset bundle is requested and the skill is generated when that observable emits.
 * Until a skill exists, Processing returns Finish.
 */
using Core.Command.Communication;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.Process;
using Core.Utility;
using UniRx;

namespace Game.Battle.Effect.Play
{
    /// <summary>
    /// 汎用スキルを操る Behaviour
    /// </summary>
    public class Skill : Behavior
    {
        /// <summary>
        /// このBehaviorと紐づくスキルのIDで処理を行う
        /// </summary>
        private Behavior SkillBehavior;

        /// <summary>
        /// スキルのID
        /// </summary>
        private string SkillId;

        /// <summary>
        /// constructor
        /// </summary>
        public Skill()
        {
        }

        protected override internal void Setup()
        {
            // A skill that has not been generated yet receives neither Setup nor Cleanup.
            if (this.SkillBehavior != null)
            {
                this.SkillBehavior.Setup();
            }
        }

        protected override internal void Cleanup()
        {
            if (this.SkillBehavior != null)
            {
                this.SkillBehavior.Cleanup();
            }
        }

        /// <summary>
        /// 紐づくスキルの処理を実行する。スキルが無い場合は終了を返す。
        /// </summary>
        /// <param name="param">処理過程で使用するパラメータ</param>
        /// <returns>処理の制御結果</returns>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            if (this.SkillBehavior != null)
            {
                return this.SkillBehavior.Processing(param);
            }

            return ProcessResult.Finish;
        }

        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            var temp = args.GetValue("XmlId");
            if (temp != null)
            {
                // A skill the factory already holds is generated immediately.
                if (SkillProcess.Factory.Contains(temp.ValueToString()))
                {
                    this.SkillBehavior = SkillProcess.Factory.Generate<BehaviorContainer>(temp.ValueToString());
                }
                else
                {
                    this.SkillId = temp.ValueToString();

                    // The id is kept in a field so the callback can generate the skill once the
                    // bundle request emits.
                    SkillProcess.Factory.InjectionAssetBundle(this.SkillId).Subscribe(_ =>
                    {
                        this.SkillBehavior = SkillProcess.Factory.Generate<BehaviorContainer>(this.SkillId);
                    });
                }
            }
        }
    }
}
