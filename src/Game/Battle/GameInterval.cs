/*
 * Ends the battle by turning the injected "result" argument into the engine's game result and
 * announcing it with a "GameSet" state command. If a result is already recorded, the step finishes
 * without sending anything.
 */
namespace Game.Battle
{
    public class GameInterval : Core.Process.Behavior
    {
        private string battle_result = string.Empty;

        bool wait = false;

        protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
        {
            // A result that is already recorded is left unchanged, and no command is sent.
            if (GameEngine.Instance.GameResult != GameEngine.GameResultEnum.None)
            {
                return ProcessResult.Finish;
            }
            // Only "Win" and "Lose" are matched exactly; any other text, including the empty
            // default, counts as a Draw.
            switch (battle_result)
            {
                case "Win":
                    GameEngine.Instance.SetGameResult(GameEngine.GameResultEnum.Win);
                    break;
                case "Lose":
                    GameEngine.Instance.SetGameResult(GameEngine.GameResultEnum.Lose);
                    break;
                default:
                    GameEngine.Instance.SetGameResult(GameEngine.GameResultEnum.Draw);
                    break;
            }
            Core.Command.Communication.JSONCommunicateObject jsonCommand = new Core.Command.Communication.JSONCommunicateObject();
            jsonCommand.SetName("State");
            jsonCommand.SetValue("Name", "GameSet");
            // The raw result text is sent as given, even when it was mapped to Draw.
            jsonCommand.SetValue("Result", battle_result);
            param.communicator.Send(jsonCommand.ConvertToJson());
            return ProcessResult.Finish;
        }

        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            if (args != null)
            {
                // A null args or a missing "result" key leaves battle_result empty, which leads to
                // a Draw.
                var param = args.GetValue("result");
                if (param != null)
                {
                    battle_result = param.ValueToString();
                }
            }
        }
    }
}
