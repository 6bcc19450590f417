/*
 * Runs enchant effects for one player as a process step. The static Setup builds one asset-bundle
 * factory from the map name and loads that map's bundle. Once the load emits, it creates an empty
 * enchant container for each player in a static dictionary that every instance shares. AddEnchant
 * then puts generated effect containers into a player's container while the game runs. Each
 * instance is bound to a player by its constructor or by the "Player" argument, and it passes
 * Setup, Cleanup and Processing on to that player's container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Core.DependencyInjection;
using Core.Process;
using Core.Command.Communication;
using Core.Data;
using Core.Utility;
using Core.Data.Value;
using Game.Battle.Effect;

namespace Game.Battle
{
    public class EnchantProcess : Behavior
    {
        /// <summary>
        /// Shared by all instances and null until the static Setup runs, so AddEnchant cannot be
        /// called before that.
        /// </summary>
        private static SkillFactory _factory;

        private GameEngine.ControllerType _player;
        private string nextProcess;

        /// <summary>
        /// Keyed by player and filled only when the Setup observable emits; instance methods and
        /// AddEnchant need that to have happened, or the lookup throws.
        /// </summary>
        private static Dictionary<GameEngine.ControllerType, EnchantBehaviorContainer> _skills;

        public EnchantProcess()
            : base()
        {
        }

        public EnchantProcess(GameEngine.ControllerType player)
            : this()
        {
            this._player = player;
        }

        public static IObservable<Unit> Setup(string mapName)
        {
            // Replaced on every call, so a second Setup drops any enchants added earlier, and the
            // two Adds in SetupSkillProcess never meet keys that already exist.
            _skills = new Dictionary<GameEngine.ControllerType, EnchantBehaviorContainer>();
            _factory = new SkillAssetBundleEnchantFactory();
            _factory.Setup(mapName);

            // Nothing loads until the returned observable is subscribed; the per-player containers
            // are created in Do only after the load emits.
            return _factory.InjectionAssetBundle(mapName)
                .Do(_ =>
                {
                    SetupSkillProcess(GameEngine.ControllerType.PlayerOne);
                    SetupSkillProcess(GameEngine.ControllerType.PlayerTwo);
                })
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Generates the container for xmlId and gives it both players' data, the two cards and the
        /// parameters as locals before queuing it for the player; if the factory returns null,
        /// nothing is added.
        /// </summary>
        public static void AddEnchant(GameEngine.ControllerType player, Core.Data.Object to, Core.Data.Object dir, string xmlId, List<Core.Data.Value.Object> param)
        {
            // A player value of 0 maps to enemy 1, and any other value maps to 0.
            var enemyInt = (int)player == 0 ? 1 : 0;
            var enemy = (GameEngine.ControllerType)enemyInt;
            var enemyData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(enemy.ToString());
            var hostData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(player.ToString());
            var library = hostData.GetObject("Library");
            var container = _factory.Generate<Effect.BehaviorContainer>(xmlId);
            if (container != null)
            {
                container.AddLocalObject("Host", hostData);
                container.AddLocalObject("Enemy", enemyData);
                container.AddLocalObject("CardTo", to);
                container.AddLocalObject("CardDir", dir);
                container.AddLocalValue("HostName", new Core.Data.Value.String(player.ToString()));
                container.AddLocalValue("EnemyName", new Core.Data.Value.String(enemy.ToString()));
                container.AddLocalValue("IsAlive", new Core.Data.Value.Boolean(true));             

                // Parameters become locals named by their position, so a list of two yields
                // "Param[0]" and "Param[1]"; param must not be null.
                for (int j = 0; j < param.Count; ++j)
                {
                    container.AddLocalValue(string.Format("Param[{0}]", j), param[j]);
                }
                _skills[player].Add(container);
            }
        }

        private static void SetupSkillProcess(GameEngine.ControllerType player)
        {
            EnchantBehaviorContainer container = new EnchantBehaviorContainer();
            _skills.Add(player, container);
        }

        protected internal override void Setup()
        {
            _skills[_player].Setup();
        }

        protected internal override void Cleanup()
        {
            _skills[_player].Cleanup();
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            // KillEnchant runs after every pass, whatever result the container returned.
            var result = _skills[_player].Processing(param);
            _skills[_player].KillEnchant();
            return result;
        }

        public override void InstanceInjection(string name, object instance)
        {
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var player = args.GetValue("Player");
                if (player != null)
                {
                    // Enum.Parse needs the exact name of an enum member and throws on an unknown
                    // name.
                    _player = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), player.ValueToString());
                }
                var next = args.GetValue("Next");
                if (next != null)
                {
                    nextProcess = next.ValueToString();
                }
            }
        }
    }
}
