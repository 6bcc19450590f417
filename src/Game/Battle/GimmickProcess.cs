/*
 * Loads gimmick behaviors for the cards in play and runs them for each player. The static Setup
 * reads every card under "Game/Card" and maps each card's "Gimmick" value through the
 * triger_master table to an asset key. It loads each distinct key, and once all loads have emitted
 * it builds one container per player from the cards in that player's "Library". The containers sit
 * in a static dictionary shared by all instances. An instance is bound to a player by its
 * constructor or the "Player" argument, and it passes the process lifecycle and the gimmick
 * queries on to that player's container, so the static Setup must have emitted first.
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
    public class GimmickProcess : Behavior
    {
        private static SkillFactory _factory;

        private GameEngine.ControllerType _player;
        private string _nextProcess;

        private static Dictionary<GameEngine.ControllerType, GimmickBehaviorContainer> _skills;

        public GimmickProcess()
            : base()
        {
        }

        public GimmickProcess(GameEngine.ControllerType player)
            : this()
        {
            this._player = player;
        }

        private static List<GimmickSkillData> _gimmickSkillData;

        /// <summary>
        /// Rows of triger_master, read on first access and then kept for the life of the process;
        /// later Setup calls do not reload them.
        /// </summary>
        private static List<GimmickSkillData> GimmickSkill
        {
            get
            {
                if (_gimmickSkillData == null)
                {
                    _gimmickSkillData = SQLiteTool.Utility.Get<GimmickSkillData>("select * from triger_master;");
                }
                return _gimmickSkillData;
            }
        }

        public static IObservable<Unit> Setup(string mapName)
        {
            // Both static maps are rebuilt on each Setup, so SetupSkillProcess can add both
            // players without hitting duplicate keys.
            _skills = new Dictionary<GameEngine.ControllerType, GimmickBehaviorContainer>();
            _factory = new SkillAssetBundleFactory();
            _factory.Setup(mapName);
            List<string> loadIds = new List<string>();
            var Cards = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");
            var CardIDs = Cards.GetObjectKeys();
            if (CardIDs != null)
            {
                for (int i = 0; i < CardIDs.Length; ++i)
                {
                    var Card = Cards.GetObject(CardIDs[i]);
                    var Gimmick = Card.GetValue("Gimmick");
                    if (Gimmick != null)
                    {
                        var selectGimmickiD = Gimmick.ValueToString();
                        var data = GimmickSkill.Find(x => x.SkillId == selectGimmickiD);
                        // A matching row supplies its XmlId; when no row matches, the raw gimmick
                        // value itself is used as the key.
                        var searchId = data == null ? selectGimmickiD : data.XmlId;

                        // Empty keys and repeats are skipped: for cards with gimmicks "A", "A" and
                        // "B", where only "A" has a row (mapping to "x"), only "x" and "B" are
                        // loaded.
                        if (!string.IsNullOrEmpty(searchId) &&
                            !loadIds.Exists(x => x == searchId))
                        {
                            loadIds.Add(searchId);
                        }
                    }
                }
            }

            // Loading starts only on subscription; WhenAll waits for every load to emit, Take(1)
            // keeps one result, and only after that are the per-player containers built.
            return loadIds
                .Select(loadId => _factory.InjectionAssetBundle(loadId))
                .ToArray()
                .WhenAll()
                .Take(1)
                .Do(_ =>
                {
                    SetupSkillProcess(GameEngine.ControllerType.PlayerOne);
                    SetupSkillProcess(GameEngine.ControllerType.PlayerTwo);
                })
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Builds one player's container. For each Library card with a non-empty gimmick, it
        /// generates the behavior, gives it the host, enemy and card data plus the table
        /// parameters, and copies the table's flags onto the card.
        /// </summary>
        private static void SetupSkillProcess(GameEngine.ControllerType player)
        {
            GimmickBehaviorContainer container = new GimmickBehaviorContainer();

            // A player value of 0 maps to enemy 1, and any other value maps to 0.
            var enemyInt = (int)player == 0 ? 1 : 0;
            var enemy = (GameEngine.ControllerType)enemyInt;
            var enemyData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(enemy.ToString());
            var hostData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(player.ToString());
            var library = hostData.GetObject("Library");

            var cardIds = library.GetObjectKeys();
            if (cardIds != null)
            {
                for (int i = 0; i < cardIds.Length; ++i)
                {
                    var card = library.GetObject(cardIds[i]);
                    var Gimmick = card.GetValue("Gimmick");
                    if (Gimmick != null)
                    {
                        var selectGimmickId = Gimmick.ValueToString();
                        // Cards whose gimmick was blanked after an earlier failed generate are
                        // skipped here.
                        if (!string.IsNullOrEmpty(selectGimmickId))
                        {
                            var data = GimmickSkill.Find(x => x.SkillId == selectGimmickId);

                            // Uses the same key rule as Setup: the row's XmlId if a row matches,
                            // otherwise the raw gimmick value.
                            var sb = _factory.Generate<GimmickBehavior>(data == null ? selectGimmickId : data.XmlId);
                            if (sb != null)
                            {
                                sb.AddLocalObject("Host", hostData);
                                sb.AddLocalObject("Enemy", enemyData);
                                sb.AddLocalObject("Card", card);
                                sb.AddLocalValue("HostName", new Core.Data.Value.String(player.ToString()));
                                sb.AddLocalValue("EnemyName", new Core.Data.Value.String(enemy.ToString()));
                                if (data != null)
                                {
                                    if (data.Params != null)
                                    {
                                        // Each comma-separated entry becomes "Param[index]", typed
                                        // by the first parse that succeeds: bool, then int, then
                                        // float, else string. So "true,3,1.5,up" gives a Boolean,
                                        // Integer, Floating and String for Param[0] to Param[3],
                                        // and "3" stays an Integer because int is tried before
                                        // float.
                                        var ps = data.Params.Split(',');
                                        for (int j = 0; j < ps.Length; ++j)
                                        {
                                            var p = ps[j];
                                            bool b;
                                            if (bool.TryParse(p, out b))
                                            {
                                                sb.AddLocalValue(string.Format("Param[{0}]", j), new Core.Data.Value.Boolean(p));
                                            }
                                            else
                                            {
                                                int num;
                                                if (int.TryParse(p, out num))
                                                {
                                                    sb.AddLocalValue(string.Format("Param[{0}]", j), new Core.Data.Value.Integer(p));
                                                }
                                                else
                                                {
                                                    float f;
                                                    if (float.TryParse(p, out f))
                                                    {
                                                        sb.AddLocalValue(string.Format("Param[{0}]", j), new Core.Data.Value.Floating(p));
                                                    }
                                                    else
                                                    {
                                                        sb.AddLocalValue(string.Format("Param[{0}]", j), new Core.Data.Value.String(p));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Each flag is true only when its column equals 1. These lines
                                    // run only when a table row exists, and the card must already
                                    // hold all three values.
                                    card.GetValue("IsAutoGimmick").Overwrite(data.AutoType == 1 ? new Core.Data.Value.Boolean(true) : new Core.Data.Value.Boolean(false));
                                    card.GetValue("IsSealGimmick").Overwrite(data.Seal == 1 ? new Core.Data.Value.Boolean(true) : new Core.Data.Value.Boolean(false));
                                    card.GetValue("IsSelectGimmick").Overwrite(data.SelectFlag == 1 ? new Core.Data.Value.Boolean(true) : new Core.Data.Value.Boolean(false));
                                }
                                container.Add(sb);
                            }
                            else
                            {
                                // When generation fails, the card's gimmick is blanked so later
                                // builds treat the card as having none, and nothing is added to
                                // the container.
                                Debug.LogError("Gimmick Setup Error. :" + selectGimmickId);
                                Gimmick.Overwrite(new Core.Data.Value.String(string.Empty));
                            }
                        }
                    }
                }
            }

            // Added even when empty, so lookups for either player always find an entry.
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
            return _skills[_player].Processing(param);
        }

        /// <summary>
        /// Asks the container which gimmicks meet their conditions, passes each answer to that
        /// behavior's card state, and returns the same map.
        /// </summary>
        public Dictionary<GimmickBehavior, bool> CheckGimmickCondition()
        {
            var result = _skills[_player].CheckCondition();
            foreach (var kvp in result)
            { 
                kvp.Key.ChangeCardState(kvp.Value);
            }
            return result;
        }

        /// <summary>
        /// This and the methods below pass their arguments straight to the current player's
        /// container with no added logic.
        /// </summary>
        public void SetGimmickState(bool state)
        { 
            _skills[_player].ChangeCardState(state);
        }

        public void ResetGimmick()
        {
            _skills[_player].ResetGimmick();
        }

        public void ResetGimmick(string cardKey)
        { 
            _skills[_player].ResetGimmick(cardKey);
        }

        public void SetActiveGimmick(string cardKey)
        { 
            _skills[_player].SetActiveGimmick(cardKey);
        }

        public State RunGimmick(string cardKey, ProcessingParam param)
        {
            return _skills[_player].RunGimmick(cardKey,param);
        }

        public State GimmickState(string cardKey)
        { 
            return _skills[_player].GimmickState(cardKey);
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
                    _nextProcess = next.ValueToString();
                }
            }
        }
    }
}
