/*
 * Provides the factories that turn keys into skill objects, and the process step that runs anima
 * skills for each player. SkillFactory wraps an injector: Setup loads a mapping,
 * InjectionAssetBundle prepares a key, and Generate builds an object from it. The two subclasses
 * put an asset-bundle injector in its place and change how keys are loaded. SkillProcess's static
 * Setup collects the distinct asset keys for every card's "Anima" value through the anima_master
 * table, loads them, and then builds one container per player from that player's "Library" cards
 * into the public static Skills map. Instances are bound to a player and pass the process
 * lifecycle on to that player's container.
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
    public class SkillFactory
    {
        /// <summary>
        /// Null until Setup runs, which IsSetup reports; Generate, Contains and
        /// InjectionAssetBundle all need it set.
        /// </summary>
        protected Injector _injector;

        public bool IsSetup { get { return _injector != null; } }

        public virtual void Setup(string mapName)
        {
            _injector = Injector.CreateXML();
            _injector.LoadMappingAll(mapName);
        }

        /// <summary>
        /// Returns whatever the injector produces for the key, passing no extra arguments; the
        /// callers here check the result for null.
        /// </summary>
        public T Generate<T>(string key) where T : class, IObject, new()
        {
            var t = _injector.Injection<T>(key, null);
            return t;
        }

        /// <summary>
        /// Runs InjectionEmpty when subscribed; if it succeeds, one Unit is emitted and the
        /// sequence completes, and if it throws, the key is logged and nothing is emitted.
        /// </summary>
        public virtual IObservable<Unit> InjectionAssetBundle(string key)
        {
            return Observable.Create<Unit>(obsaver =>
            {
                try
                {
                    _injector.InjectionEmpty(key);
                    obsaver.OnNext(Unit.Default);
                    obsaver.OnCompleted();
                }
                catch
                {
                    Debug.Log("InjectionAssetBundle / " + key);
                }
                return Disposable.Empty;
            });
        }

        public bool Contains(string key)
        {
            return _injector.Contains(key);
        }
    }

    /// <summary>
    /// Loads through an asset-bundle mapping injector, and InjectionAssetBundle returns that
    /// injector's LoadAssetBundle observable for the key.
    /// </summary>
    public class SkillAssetBundleFactory : SkillFactory
    {
        public override void Setup(string mapName)
        {
            _injector = new InjectorAssetBundleMapping();
            _injector.LoadMappingAll(mapName);
        }

        public override IObservable<Unit> InjectionAssetBundle(string key)
        {
            return ((InjectorAssetBundleMapping)_injector).LoadAssetBundle(key);
        }
    }


    /// <summary>
    /// Uses the same mapping setup as its parent but loads keys with LoadAssetBundleAll.
    /// </summary>
    public class SkillAssetBundleEnchantFactory : SkillAssetBundleFactory
    {
        public override void Setup(string mapName)
        {
            _injector = new InjectorAssetBundleMapping();
            _injector.LoadMappingAll(mapName);
        }

        public override IObservable<Unit> InjectionAssetBundle(string key)
        {
            return ((InjectorAssetBundleMapping)_injector).LoadAssetBundleAll(key);
        }
    }

    public class SkillProcess : Behavior
    {
        private static SkillFactory _factory;
        /// <summary>
        /// Public and keyed by player; rebuilt by each Setup and filled only once its observable
        /// emits.
        /// </summary>
        public static Dictionary<GameEngine.ControllerType, Core.Process.BehaviorContainer> Skills;

        private GameEngine.ControllerType _player;
        private string _nextProcess;

        public SkillProcess()
            : base()
        {
        }

        public SkillProcess(GameEngine.ControllerType player)
            : this()
        {
            this._player = player;
        }

        private static List<AnimaSkillData> _animaSkillData;

        /// <summary>
        /// Rows of anima_master, read on first access and then kept for the life of the process;
        /// Setup does not reload them.
        /// </summary>
        private static List<AnimaSkillData> AnimaSkill
        {
            get
            {
                if (_animaSkillData == null)
                {
                    _animaSkillData = SQLiteTool.Utility.Get<AnimaSkillData>("select * from anima_master;");
                }
                return _animaSkillData;
            }
        }

        public static SkillFactory Factory { get { return _factory; } }

        public static IObservable<Unit> Setup(string mapName)
        {
            // Rebuilt on each call so the two Adds in SetupSkillProcess never meet keys that
            // already exist.
            Skills = new Dictionary<GameEngine.ControllerType, Core.Process.BehaviorContainer>();
            _factory = new SkillAssetBundleFactory();
            _factory.Setup(mapName);
            List<string> loadIds = new List<string>();
            var cards = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");
            var cardIds = cards.GetObjectKeys();
            if (cardIds != null)
            {
                for (int i = 0; i < cardIds.Length; ++i)
                {
                    var card = cards.GetObject(cardIds[i]);
                    var Anima = card.GetValue("Anima");
                    if (Anima != null)
                    {
                        var selectAnimaId = Anima.ValueToString();
                        var data = AnimaSkill.Find(x => x.SkillId == selectAnimaId);
                        // A matching row gives its XmlId, and without one the raw anima value is
                        // the key; empty and repeated keys are skipped, so values "S1", "S1" and
                        // "S2" load at most two keys.
                        var searchId = data == null ? selectAnimaId : data.XmlId;
                        if (!string.IsNullOrEmpty(searchId) &&
                            !loadIds.Exists(x => x == searchId))
                        {
                            loadIds.Add(searchId);
                        }
                    }
                }
            }

            // Loading starts on subscription; WhenAll waits for every key's load, Take(1) keeps
            // one emission, and then both players' containers are built.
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
        /// For each Library card with a non-empty anima, generates its effect container, gives it
        /// the host, enemy and card data plus the table parameters, and records the owning player
        /// on the card.
        /// </summary>
        private static void SetupSkillProcess(GameEngine.ControllerType player)
        {
            Core.Process.BehaviorContainer container = new Core.Process.BehaviorContainer();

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
                    var Anima = card.GetValue("Anima");
                    if (Anima != null)
                    {
                        var selectAnimaId = Anima.ValueToString();
                        if (!string.IsNullOrEmpty(selectAnimaId))
                        {
                            var data = AnimaSkill.Find(x => x.SkillId == selectAnimaId);

                            var sb = SkillProcess.Factory.Generate<Effect.BehaviorContainer>(data == null ? selectAnimaId : data.XmlId);
                            if (sb != null)
                            {
                                sb.AddLocalObject("Host", hostData);
                                sb.AddLocalObject("Enemy", enemyData);
                                sb.AddLocalObject("Card", card);
                                sb.AddLocalValue("HostName", new Core.Data.Value.String(player.ToString()));
                                sb.AddLocalValue("EnemyName", new Core.Data.Value.String(enemy.ToString()));

                                // カードに発動者の情報を付与
                                card.GetValue("SkillPlayer").Overwrite(new Core.Data.Value.String(player.ToString()));

                                if ((data != null) && (data.Params != null))
                                {
                                    // Entries are typed by the first parse that succeeds: bool,
                                    // int, float, else string. So "false,10,0.5,fire" gives a
                                    // Boolean, Integer, Floating and String at Param[0] to
                                    // Param[3].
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

                                container.Add(sb);
                            }
                            else
                            {
                                // When generation fails, the card's anima is blanked so the next
                                // build skips it, and nothing is added to the container.
                                Debug.LogError("AnimaSkill Setup Error. :" + selectAnimaId);
                                Anima.Overwrite(new Core.Data.Value.String(string.Empty));
                            }
                        }
                    }
                }
            }

            // Added even when empty, so lookups for either player always succeed.
            Skills.Add(player, container);
        }

        protected internal override void Setup()
        {
            Skills[_player].Setup();
        }

        protected internal override void Cleanup()
        {
            Skills[_player].Cleanup();
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            return Skills[_player].Processing(param);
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
