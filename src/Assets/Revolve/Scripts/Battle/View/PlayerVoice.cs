/*
 * Plays character voice lines for battle events through the CRISoundPlayer singleton, using one
 * cue sheet per controller. SetUp reads each controller's voice cue-sheet name from the data
 * manager, loads the sheet and records it in a map. Every playback call reads that map through
 * GetCueSheet, so SetUp must run before any voice plays. After OnStart, a local communicator feeds
 * JSON commands into UIProcess at most one per frame, and UIProcess routes them by name to the
 * state, play, turn-end and give-up handlers. PlayCard and Attack are public and return
 * observables tied to the voice, while Damage and the turn-end voice wait for their line and then
 * tell the UI controller to continue.
 */
using Core.Command.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Revolve.Utility.MonoBehaviour;
using System.IO;

namespace Assets.Revolve.Scripts.Battle.View
{
    public class PlayerVoice : SingletonMonoBehaviour<PlayerVoice>
    {
        /// <summary>
        /// Maps each controller type to the cue-sheet name loaded for it. Only SetUp fills it and
        /// GetCueSheet reads it; the dictionary indexer throws KeyNotFoundException for a
        /// controller with no entry.
        /// </summary>
        private readonly Dictionary<GameEngine.ControllerType, string> _cueSheet = new Dictionary<GameEngine.ControllerType, string>();

        /// <summary>
        /// Cue sheets that LoadCueSeet loaded itself. OnDestroy unloads exactly these, so a sheet
        /// CriAtom already held before LoadCueSeet ran is left loaded.
        /// </summary>
        List<string> LoadCueNames = new List<string>();

        Core.Command.Communication.Communicator _communicator;
        bool isEnd = false;

        protected override void OnStart()
        {
            // Connects a local communicator to the UI-Engine channel. The update stream below
            // checks it every frame, takes at most one command per frame while HasCommand is true,
            // and stops when this GameObject is destroyed.
            _communicator = Core.Command.Communication.Communicator.CreateLocalCommunicator();
            _communicator.Connect("UI-Engine");
            this.UpdateAsObservable().Where(_ => _communicator.HasCommand).Select(_ => _communicator.GetCommand()).TakeUntilDestroy(this.gameObject).Subscribe(x => UIProcess(x));

        }

        void OnDestroy()
        {
            // Releases only the sheets recorded by LoadCueSeet.
            foreach (string cueName in LoadCueNames)
            {
                SingletonMonoBehaviour<CRISoundPlayer>.Instance.UnloadCueSeet( cueName);
            }
        }

        public void SetUp()
        {
            // Walks every ControllerType name except Num. For a name such as PlayerOne it reads
            // PlayerOne/Voice from the data manager as the cue-sheet name, loads that sheet once
            // and stores it. Dictionary.Add throws if a controller type is already present.
            string[] names = Enum.GetNames(typeof(GameEngine.ControllerType));
            foreach (string playerName in names)
            {
                GameEngine.ControllerType type = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), playerName);
                if (type == GameEngine.ControllerType.Num)
                {
                    continue;
                }
                string cueSheet = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue(playerName + "/Voice").ValueToString();
                LoadCueSeet(cueSheet);
                _cueSheet.Add(type, cueSheet);
            }
        }

        private void UIProcess(string command)
        {
            // Parses the JSON command and dispatches on its name; names other than State, Play,
            // End and Giveup are ignored. End finds the speaker through GetController, so a
            // missing Host falls back to the current turn player.
            JSONCommunicateObject jco = new JSONCommunicateObject();
            jco.ConvertFromJson(command);
            if (jco.name == "State")
            {
				State(jco);
            } else if(jco.name == "Play")
            {
                Play(jco);
            } else if(jco.name == "End")
            {
                TurnEndVoice(GetController(jco));
            } else if( jco.name == "Giveup")
            {
                Giveup(jco);
            }
        }

        private void Giveup(JSONCommunicateObject jco)
        {
			// Player is resolved through GameEngine.GetControllerType, the same way GetController
			// resolves Host, and the give-up line plays from that controller's sheet.
			string player = jco.GetValue("Player");
			GameEngine.ControllerType type = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(player);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(CRISoundPlayer.VoiceTypeEnum.Giveup, GetCueSheet(type));
        }

        private void Play(JSONCommunicateObject jco)
        {
            // Only the StartSummoning and SendMaterial prefabs have voices. StartSummoning defers
            // to SetCard, and SendMaterial plays the throw-hand line for the controller found by
            // GetController.
            string name = jco.GetValue("Prefab");
            switch (name)
            {
                case "StartSummoning":
                    SetCard(jco);
                    break;
                case "SendMaterial":
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(CRISoundPlayer.VoiceTypeEnum.ThrowHand, GetCueSheet(GetController(jco)));
                    break;
            }
        }

        /// <summary>
        /// Chooses a voice for a card being used and returns an observable for the caller to chain
        /// on. The card object named by Key supplies its state, its host name (parsed as a
        /// ControllerType) and its auto-gimmick flag. A Gimmick card that fires automatically plays
        /// the enemy-turn gimmick line, a Gimmick used by hand plays nothing, and any other state
        /// plays the anima-use line.
        /// </summary>
        public IObservable<Unit> PlayCard(JSONCommunicateObject jco)
        {
            Core.Data.Object card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("Key"));
            string state = card.GetValue("CardState").ValueToString();
            string hostName = card.GetValue("HostName").ValueToString();
            bool isAuto = card.GetValue("IsAutoGimmick").ValueToBoolean();
            GameEngine.ControllerType type = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), hostName);
            switch (state)
            {
                case "Gimmick":
                    if (isAuto)
                    {
                        return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(CRISoundPlayer.VoiceTypeEnum.GimmickUseEnemyTurn, GetCueSheet(type));
                    }
                    break;
                default:
                    return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(CRISoundPlayer.VoiceTypeEnum.AnimaUse, GetCueSheet(type));
            }
            // Silent case: emits one Unit after one frame, so callers can subscribe the same way
            // as when a voice plays.
            return Observable.TimerFrame(1).Take(1).Select(_ => Unit.Default);



        }

        private void SetCard(JSONCommunicateObject jco)
        {
            // Key is a slash-separated data path. When its first segment is a ControllerType name
            // (for example PlayerTwo/...), that segment is the owner; otherwise the owner is the
            // HostName of the object at the full key. The PlayerOne default is replaced in both
            // branches.
            string type = jco.GetValue("Type");
            string key = jco.GetValue("Key");
            string[] keys = key.Split('/');
            GameEngine.ControllerType playerType = GameEngine.ControllerType.PlayerOne;
            if (Enum.IsDefined(typeof(GameEngine.ControllerType), keys[0]))
            {
                playerType = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), keys[0]);
            }
            else
            {
                playerType = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key).GetValue("HostName").ValueToString());
            }
            // A Type of Gimmick plays the gimmick-set line; every other type plays the anima-set
            // line.
            switch (type)
            {
                case "Gimmick":
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(CRISoundPlayer.VoiceTypeEnum.GimmickSet, GetCueSheet(playerType));
                    break;
                default:
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(CRISoundPlayer.VoiceTypeEnum.AnimaSet, GetCueSheet(playerType));
                    break;
            }
        }

        private void State(JSONCommunicateObject jco)
        {
			// Only the StartTurn and Damage states have voices; other state names are ignored.
			string name = jco.GetValue("Name");
            switch (name)
            {
                case "StartTurn":
                    StartTurn(jco);
                    break;
                case "Damage":
                    Damage(jco);
                    break;
            }
        }

        private GameEngine.ControllerType GetController(JSONCommunicateObject command)
        {
            // Uses the command's Host, or the Game/TurnPlayer value when Host is null or empty,
            // and maps the result through GameEngine.
            string host = command.GetValue("Host");
            if (string.IsNullOrEmpty(host))
            {
                host = global::Core.Utility.Singleton<global::Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString();
            }
            return SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(host);
        }

        public string GetCueSheet(GameEngine.ControllerType controller)
        {
            return _cueSheet[controller];
        }

        private void Damage(JSONCommunicateObject jco)
        {
            // DamagePlayer must be a ControllerType name, since Enum.Parse throws otherwise. The
            // damaged player speaks EndDamage when IsDead is true and Damage otherwise, and in
            // both cases SendContinue is called once the voice observable emits.
            GameEngine.ControllerType player = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), jco.GetValue("DamagePlayer"));
            bool dead = jco.GetValueToBoolean("IsDead");
            if (dead)
            {
                SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(CRISoundPlayer.VoiceTypeEnum.EndDamage, GetCueSheet(player)).Subscribe(_ => UIController.Instance.SendContinue());


            }
            else
            {
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(CRISoundPlayer.VoiceTypeEnum.Damage, GetCueSheet(player)).Subscribe(_ => UIController.Instance.SendContinue());
            }
        }

        /// <summary>
        /// Predicts whether an attack is lethal so the attacker can speak the matching line. The
        /// first path segment of From names the attacker, and the defender is the other of
        /// PlayerOne and PlayerTwo. Damage is the Power of From, less the Power of To (clamped at
        /// zero) when a To target exists. Example: Power 3000 against a blocker with 1000 gives
        /// 2000, and against Life 2000 the result is 0, so EndAttack plays. A defender who survives
        /// gets Attack when To is null and PowerAttack otherwise.
        /// </summary>
        public IObservable<Unit> Attack(JSONCommunicateObject jco)
        {
            string from = jco.GetValue("From");
            string[] from_tmp = from.Split('/');
            string to = jco.GetValue("To");
            GameEngine.ControllerType playerType = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), from_tmp[0]);
            string damageKey = (playerType == GameEngine.ControllerType.PlayerOne) ? GameEngine.ControllerType.PlayerTwo.ToString() : GameEngine.ControllerType.PlayerOne.ToString();
            Core.Data.Object fromObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(from);
            int fromAp = fromObj.GetValue("Power").ValueToInteger();
            Core.Data.Object damageObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(damageKey);
            int resultAp = 0;
            if (to == null)
            {
                resultAp = fromAp;
            }
            else
            {
                Core.Data.Object toObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(to);
                int toAp = toObj.GetValue("Power").ValueToInteger();
                resultAp = fromAp - toAp;
                if (resultAp < 0)
                {
                    resultAp = 0;
                }
            }
            Core.Data.Value.Object playerLife = damageObj.GetValue("Life");
            int result = playerLife.ValueToInteger() - resultAp;
            if (result <= 0)
            {
                return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(CRISoundPlayer.VoiceTypeEnum.EndAttack, GetCueSheet(playerType));
            }
            else
            {
                return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable((to == null) ? CRISoundPlayer.VoiceTypeEnum.Attack : CRISoundPlayer.VoiceTypeEnum.PowerAttack, GetCueSheet(playerType));
            }
        }

        private void StartTurn(JSONCommunicateObject jco)
        {
            string player = jco.GetValue("Player");
            // Player must be a ControllerType name. The situation score picks the line: 3 or more
            // is good, -3 or less is bad, and anything in between is normal.
            GameEngine.ControllerType playerType = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), player);

            int status = GetTacticalSituationStatus(playerType);
            CRISoundPlayer.VoiceTypeEnum type = CRISoundPlayer.VoiceTypeEnum.MyTurnNormal;
			if (status >= 3)
			{
				type = CRISoundPlayer.VoiceTypeEnum.MyTurnGood;
			}
			else if (status <= -3)
			{
				type = CRISoundPlayer.VoiceTypeEnum.MyTurnBad;
			}

			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(type, GetCueSheet(playerType));
        }

        /// <summary>
        /// Loads a cue sheet at most once. It is skipped when this component already loaded it or
        /// CriAtom already has a sheet of that name. If an .acb file of that name exists under
        /// persistentDataPath, its path is passed to the sound player; otherwise the path passed is
        /// null. Only sheets loaded here are added to LoadCueNames.
        /// </summary>
        private void LoadCueSeet(string text)
        {
            if (!LoadCueNames.Exists((x)
                => { return text == x; })
                && CriAtom.GetCueSheet(text) == null)
            {
                string acbDir = Path.Combine(Application.persistentDataPath, text);
                if (File.Exists(acbDir + ".acb"))
                {
                    SingletonMonoBehaviour<CRISoundPlayer>.Instance.LoadCueSeet(text, acbDir);
                }
                else
                {
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.LoadCueSeet(text, null);
                }
                LoadCueNames.Add(text);
            }

        }

        private void TurnEndVoice(GameEngine.ControllerType contlControllerType)
        {
            // Uses the same thresholds as StartTurn, but with turn-end lines. SendContinue is
            // called after the voice observable emits, so the flow continues only after the line
            // has played.
            int status = GetTacticalSituationStatus(contlControllerType);
			CRISoundPlayer.VoiceTypeEnum type = CRISoundPlayer.VoiceTypeEnum.TurnEndNormal;
			if(status >= 3)
			{
				type = CRISoundPlayer.VoiceTypeEnum.TurnEndGood;
			}else if( status <= -3)
			{
				type = CRISoundPlayer.VoiceTypeEnum.TurnEndBad;
            }
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(type, GetCueSheet(contlControllerType)).Subscribe(_ => UIController.Instance.SendContinue());
			                                                                                                                                   
        }


        /// <summary>
        /// 戦況を取得
        /// </summary>
        private int GetTacticalSituationStatus(GameEngine.ControllerType controllerType)
        {
            // Scores the game from the given controller's view: each 1000 of life difference
            // counts one point (rounded by Mathf.RoundToInt), plus the difference in Anima object
            // counts. Example: life 8000 against 5600 gives 2.4, which rounds to 2, and 3 anima
            // against 1 adds 2, for a total of 4, which StartTurn and TurnEndVoice treat as good.
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            string playerName = controllerType.ToString();
            // The opponent is PlayerTwo for PlayerOne and PlayerOne for any other controller type.
            string enemyName = (controllerType == GameEngine.ControllerType.PlayerOne) ? GameEngine.ControllerType.PlayerTwo.ToString() : GameEngine.ControllerType.PlayerOne.ToString();
            Core.Data.Object player = manager.GetObject(playerName);
            Core.Data.Object enemy = manager.GetObject(enemyName);
            // ライフを取得
            int playerLife = player.GetValue("Life").ValueToInteger();
            int enemyLife = enemy.GetValue("Life").ValueToInteger();
            // アニマ数を取得
            int playerDeployment= player.GetObject("Anima").ObjectCount;
            int enemyDeployment = enemy.GetObject("Anima").ObjectCount;

            // ライフから戦況ステータスを算出
            int status = 0;
            status = Mathf.RoundToInt((playerLife - enemyLife) * 0.001f);
            // アニマ数から戦況ステータスを算出
            status += playerDeployment - enemyDeployment;

            return status;
        }

        public void PlayEmotionVoice(GameEngine.ControllerType controllerType, int id)
        {
            // Builds the voice enum name from the id padded to two digits, so 3 becomes Emo_03.
            // Enum.Parse throws when VoiceTypeEnum has no member with that name.
            string text = string.Format("Emo_{0:00}", id);
            CRISoundPlayer.VoiceTypeEnum type = (CRISoundPlayer.VoiceTypeEnum)Enum.Parse(typeof(CRISoundPlayer.VoiceTypeEnum), text);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(type, GetCueSheet(controllerType));
        }
    }
}
