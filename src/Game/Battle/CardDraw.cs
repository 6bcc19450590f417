/*
 * Draws cards one at a time from a player's Library, sending a "Play"/"Draw" message for each and
 * waiting for "Continue" before the next. On the first Processing after Setup it saves
 * Game/BattleGameStatus and sets it to "StartDraw". It also resolves the player and the draw
 * count, using format values from InstanceInjection where present. Each drawn card goes to the
 * Hand if it holds fewer than 5 cards, otherwise to the Grave. An empty Library routes to
 * "DrawFailed" and returns Finish. When the count runs out, the status becomes "EndDraw" and the
 * injected Next process is applied.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using System.Collections.Generic;

namespace Game.Battle
{
    public class CardDraw : Behavior
    {
        /// <summary>
        /// Draws still to make, lowered by one per card. A numeric Count argument sets it directly;
        /// a non-numeric one sets it to 1 until the format string is resolved.
        /// </summary>
        protected int count = 1;
        protected bool wait;
        /// <summary>
        /// A non-numeric Count, kept as a format string. On init it is formatted with the injected
        /// accessors and read with int.Parse, which throws if the result is not an integer.
        /// </summary>
        private string countString = string.Empty;
        protected string nextProcess;
        protected string player;

        /// <summary>
        /// Controller name used as the Manager path for this draw's Library, Hand and Grave. It is
        /// resolved once on init.
        /// </summary>
        protected string playerText;

        private string oldState = string.Empty;

        private bool isInit;

        /// <summary>
        /// Accessors added by InstanceInjection in call order. They fill the {0}, {1}, …
        /// placeholders in the player and count strings.
        /// </summary>
        private List<IAccessor> formatValues;

        protected internal override void Setup()
        {
            base.Setup();
            isInit = false;
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            ProcessResult ret = ProcessResult.Running;

            // isInit is cleared in Setup, so this one-time resolution runs again each time the
            // step is set up.
            if (!isInit)
            {
                isInit = true;
                Core.Data.Value.Object oldState = Singleton<Manager>.Instance.GetValue("Game/BattleGameStatus");
                this.oldState = oldState.ValueToString();
                Singleton<Manager>.Instance.GetValue("Game/BattleGameStatus").Overwrite(new String("StartDraw"));

                playerText = player;
                if (formatValues != null)
                {
                    // The player value may itself be a format string filled from the injected
                    // accessors before it is mapped to a controller type.
                    playerText = string.Format(player, formatValues.ToArray());
                }
                playerText = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(playerText).ToString();
                if (!string.IsNullOrEmpty(countString))
                {
                    string value = string.Format(countString, formatValues.ToArray());
                    count = int.Parse(value);
                }
            }
            // After a draw, only a Continue starts the next draw; other commands are read and
            // dropped. wait stays true between draws and is cleared only when the count reaches
            // zero.
            if (wait)
            {
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var comObj = new JSONCommunicateObject();
                    comObj.ConvertFromJson(command);
                    if (comObj.name == "Continue")
                    {
                        ret = CardDrawProcess(param);
                    }
                }
            }
            else
            {
                ret = CardDrawProcess(param);
            }

            return ret;
        }

        private ProcessResult CardDrawProcess(ProcessingParam param)
        {
            ProcessResult ret = ProcessResult.Running;

            if (count > 0)
            {
                Manager man = Singleton<Manager>.Instance;
                Core.Data.Object controller = man.GetObject(playerText);
                Core.Data.Object library = controller.GetObject("Library");
                Core.Data.Object hand = controller.GetObject("Hand");
                Core.Data.Object grave = controller.GetObject("Grave");
                // Drawing from an empty Library ends the game. The Caption argument names the
                // drawing side, and DamageLife carries that player and their current Life for the
                // DrawFailed step.
                if (library.ObjectCount == 0)
                {
                    param.nextProcess = "DrawFailed";
                    param.args = new ArgumentsContainer();
                    Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LibraryEmpty;
                    bool mine = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(playerText);
                    Core.DependencyInjection.Arguments args = new Core.DependencyInjection.Arguments();
                    args.Add("Text", "string", mine ? "自分" : "相手");
                    param.args.Set("Caption", args);

                    args = new Core.DependencyInjection.Arguments();
                    args.Add("Player", "string", playerText);
                    args.Add("Value", "string", controller.GetValue("Life").ValueToString());
                    param.args.Set("DamageLife", args);
                    ret = ProcessResult.Finish;
                }
                else
                {
                    Singleton<Manager>.Instance.GetValue("Game/BattleGameStatus").Overwrite(new String("DrawNow"));
                    string[] keys = library.GetObjectKeys();
                    // The first key of the Library is taken as the top card.
                    Core.Data.Object draw = library.PopObject(keys[0]);

                    string path;
                    // Hand size before the draw, which shadows the field. It decides the
                    // destination and is also sent as "Count". For example, 3 cards in hand sends
                    // the card to the Hand with Count "3", while 5 cards sends it to the Grave
                    // with Count "5".
                    int count = hand.ObjectCount;
                    if (count < 5)
                    {
                        draw.GetValue("CardState").Overwrite(new String("Hand"));
                        hand.AddObject(draw.GetValue("DataId").ValueToString(), draw);
                        Core.Data.Value.Object turnCount = Singleton<Manager>.Instance.GetValue("Game/TurnCount");
                        // A card drawn after the first turn gets its CurAtkCount refilled from
                        // AtkCount. On turn 1 it keeps its stored value.
                        if (turnCount.ValueToInteger() > 1)
                        {
                            draw.GetValue("CurAtkCount").Overwrite(draw.GetValue("AtkCount"));
                        }
                        path = playerText + "/Hand/" + draw.GetValue("DataId").ValueToString();
                    }
                    else
                    {
                        draw.GetValue("CardState").Overwrite(new String("Grave"));
                        grave.AddObject(draw.GetValue("DataId").ValueToString(), draw);
                        path = playerText + "/Grave/" + draw.GetValue("DataId").ValueToString();
                    }

                    JSONCommunicateObject comObj = new JSONCommunicateObject();
                    comObj.SetName("Play");
                    comObj.SetValue("Prefab", "Draw");
                    comObj.SetValue("Id", draw.GetValue("Id").ValueToString());
                    comObj.SetValue("Count", count.ToString());
                    comObj.SetValue("Path", path);
                    comObj.SetValue("Player", playerText);
                    param.communicator.Send(comObj.ConvertToJson());

                    --this.count;
                    wait = true;
                    ret = ProcessResult.Break;
                }
            }
            else
            {
                // Reached on the call after the last draw's Continue, or at once if the count
                // started at zero or less.
                Singleton<Manager>.Instance.GetValue("Game/BattleGameStatus").Overwrite(new String("EndDraw"));
                wait = false;
                param.nextProcess = nextProcess;
                // Running is used when a Next process was injected. Otherwise the step finishes.
                ret = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
            }

            return ret;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object count = args.GetValue("Count");
                if (count != null)
                {
                    int num;
                    // A plain number sets the count directly and clears any earlier format string.
                    if (int.TryParse(count.ValueToString(), out num))
                    {
                        countString = string.Empty;
                        this.count = num;
                    }
                    else
                    {
                        countString = count.ValueToString();
                        this.count = 1;
                    }
                }
                Core.Data.Value.Object next = args.GetValue("Next");
                if (next != null)
                {
                    nextProcess = next.ValueToString();
                }
                next = args.GetValue("Player");
                if (next != null)
                {
                    // Player is mapped through GetControllerType here, and the stored name is
                    // mapped again on init after formatting.
                    player = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(next.ValueToString()).ToString();
                }
            }
        }

        /// <summary>
        /// The name is ignored. Each instance must be an IAccessor, or the cast throws.
        /// </summary>
        public override void InstanceInjection(string name, object instance)
        {
            if (formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((Core.Data.Value.Accessor.IAccessor)instance);
        }
    }
}
