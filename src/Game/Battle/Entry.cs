/*
 * Prepares a battle as a process step. Processing runs a small state machine (Init, Connect, Load,
 * EndWait, End) that moves forward one state each time the communicator delivers a "Continue"
 * command while the step is waiting. Along the way it shuffles the decks, then connects or tears
 * down networking depending on the battle mode, and starts the LoadingData coroutine. That
 * coroutine sets up the data singletons, downloads card, background, drop and partner images into
 * an ImagePool, and builds both players through AddPlayer and SetMonserData. When loading
 * finishes, a "State"/"Wait" command is sent; EndWait then sends "Setup", and End hands control to
 * the process named by the injected "Next" argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Game.Battle
{
    public class Entry : Core.Process.Behavior
    {
        /// <summary>
        /// Name of the process to run after End. ArgumentsInjection sets it from the "Next"
        /// argument; it stays null when that argument is absent, which makes End return Finish.
        /// </summary>
        string nextProcess;
        /// <summary>
        /// True while the step is paused waiting for a "Continue" command. Each call then starts
        /// from Break, unless a later state block in the same call replaces the result.
        /// </summary>
        bool wait;
        bool isInit;

        /// <summary>
        /// BGM candidates for battles that are not in Single mode and have no battle field data;
        /// LoadingData picks one of them at random.
        /// </summary>
        private readonly Assets.CRISoundPlayer.BgmTypeEnum[] _battleBgms = {
            Assets.CRISoundPlayer.BgmTypeEnum.BGM_04,
            Assets.CRISoundPlayer.BgmTypeEnum.BGM_07,
        };

        /// <summary>
        /// Bust-shot face indexes loaded for each partner. Each one becomes an ImagePool sprite key
        /// such as "PlayerOne/3".
        /// </summary>
        readonly int[] LoadPartnerFace = { 1, 3, 5 };

        public Entry()
        {
        }

        /// <summary>
        /// Steps advance by casting state to int and adding one, so the declaration order is the
        /// order in which they run.
        /// </summary>
        private enum State
        {
            Init,
            Connect,
            Load,
            EndWait,
            End,
        }
        
        State state = State.Init;

        /// <summary>
        /// Resets the state machine so the step can run again from Init.
        /// </summary>
        protected internal override void Setup()
        {
            base.Setup();
            wait = false;
            isInit = false;
            state = State.Init;
        }

        /// <summary>
        /// Several state blocks can run in one call. Init moves straight to Connect, and in Single
        /// or Tutorial mode Connect moves to Load in that same call, so the first call can already
        /// start loading. Break pauses the step while waiting. End returns Finish when there is no
        /// next process; otherwise it returns Running with param.nextProcess set.
        /// </summary>
        protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
        {
            var battleData = GameEngine.Instance.BattleData;
            var result = ProcessResult.Running;

            if (state == State.Init)
            {
                state = (State)((int)state + 1);
            }

            // While waiting, only a "Continue" command moves the step on; any other command is
            // read and dropped. Example: after Load, Continue moves to EndWait, and the EndWait
            // block below runs in this same call.
            if (wait)
            {
                result = ProcessResult.Break;
                if (param.communicator.HasCommand)
                {
                    string command = param.communicator.GetCommand();
                    Core.Command.Communication.JSONCommunicateObject jsonCommand = new Core.Command.Communication.JSONCommunicateObject();
                    jsonCommand.ConvertFromJson(command);
                    if (jsonCommand.name == "Continue")
                    {
                        state = (State)((int)state + 1);
                        wait = false;
                    }
                }
            }

            if (state == State.Connect)
            {
                // Ordering by a fresh Guid for each card gives a random permutation of the deck
                // when shuffling is enabled for that side.
                if (battleData.UserDeckCardList != null && GameEngine.Instance.BattleData.IsUserShuffle)
                {
                    battleData.SetUserDeckCardList(battleData.UserDeckCardList.OrderBy(x => Guid.NewGuid()).ToList());
                }

                if (battleData.EnemyDeckCardList != null && GameEngine.Instance.BattleData.IsEnemyShuffle)
                {
                    battleData.SetEnemyDeckCardList(battleData.EnemyDeckCardList.OrderBy(x => Guid.NewGuid()).ToList());
                }

                // Networked modes connect and then wait for Continue before loading. Single and
                // Tutorial skip the wait and go to Load in this call.
                if (battleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single &&
                    battleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Tutorial)
                {
                    NetworkEngine.Instance.Connect();
                    wait = true;
                    result = ProcessResult.Break;
                }
                else
                {
                    NetworkEngine.Instance.Destory();
                    state = (State)((int)state + 1);
                }
            }

            if (state == State.Load)
            {
                // The callback runs once loading completes and reports a near-zero wait through
                // the communicator. The state itself moves on only after Continue arrives.
                GameEngine.Instance.StartCoroutine(LoadingData(battleData, () =>
                    {
                        Debug.Log("End Loading");
                        Core.Command.Communication.JSONCommunicateObject jsonCommand = new Core.Command.Communication.JSONCommunicateObject();

                        jsonCommand.SetName("State");
                        jsonCommand.SetValue("Name", "Wait");
                        jsonCommand.SetValue("Time", "0.01");
                        param.communicator.Send(jsonCommand.ConvertToJson());
                    })
                );
                wait = true;
                result = ProcessResult.Break;
            }

            // Requests the "Setup" state and waits; the next Continue moves the step to End.
            if (state == State.EndWait)
            {
                Core.Command.Communication.JSONCommunicateObject jsonCommand = new Core.Command.Communication.JSONCommunicateObject();

                jsonCommand.SetName("State");
                jsonCommand.SetValue("Name", "Setup");
                param.communicator.Send(jsonCommand.ConvertToJson());
                wait = true;
                result = ProcessResult.Break;
            }

            if (state == State.End)
            {
                // An empty or missing next process ends this step with Finish. Otherwise Running
                // is returned and the named process is passed on through param.
                param.nextProcess = nextProcess;
                result = string.IsNullOrEmpty(param.nextProcess) == true ? ProcessResult.Finish : ProcessResult.Running;
            }


            return result;
        }

        /// <summary>
        /// Reads the optional "Next" argument; when it is absent, nextProcess keeps its previous
        /// value.
        /// </summary>
        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            var param = args.GetValue("Next");
            if (param != null)
            {
                nextProcess = param.ValueToString();
            }
        }
        /// <summary>
        /// カードデータ設定
        /// </summary>
        /// <param name="model"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private Core.Data.Object SetMonserData(Revolve.Models.CardModel model, int index)
        {
            // Returns null when the model yields no common card data, so no card object is
            // created.
            var data = model.ToCommonCardData();
            if (data == null)
            {
                return null;
            }
            // A fresh "Card" object from the factory. DataId is set to the caller's index, which
            // AddPlayer uses as the key in both the player's Library and Game/Card.
            var card = Core.Utility.Singleton<Core.Data.Factory>.Instance.Generate("Card", 0);
            var dataId = card.GetValue("DataId");
            dataId.Overwrite(new Core.Data.Value.Integer(index));
            var no_gimmick_string = data.GimmicSkill;
            // An empty gimmick skill is replaced by "dummy", so the Gimmick value is never empty.
            if (string.IsNullOrEmpty(no_gimmick_string))
            {
                no_gimmick_string = "dummy";
            }
            card.GetValue("Id").Overwrite(new Core.Data.Value.String(data.Id));
            card.GetValue("Image").Overwrite(new Core.Data.Value.String(data.ImageId));
            // SafeGetValue supplies a typed default in case the card template lacks the value.
            // Here Silhouette defaults to a string, and BasePower below defaults to int 0.
            card.SafeGetValue("Silhouette", "string", "0xffffff").Overwrite(new Core.Data.Value.String(data.SilhouetteColor));
            card.GetValue("Name").Overwrite(new Core.Data.Value.String(data.Name));
            card.GetValue("Element").Overwrite(new Core.Data.Value.Enum.Element(data.Element));
            card.GetValue("Race").Overwrite(new Core.Data.Value.Enum.Race(data.Race));
            ((Core.Data.Value.Buff)card.GetValue("Level")).MasterValue = data.Level;
            card.GetValue("ChgCost").Overwrite(new Core.Data.Value.Integer(data.ChgCost));
            card.GetValue("AtkCost").Overwrite(new Core.Data.Value.Integer(data.AtkCost));
            ((Core.Data.Value.Buff)card.GetValue("Power")).MasterValue = data.Power;
            card.SafeGetValue("BasePower", "int", "0").Overwrite(new Core.Data.Value.Integer(data.Power));
            card.GetValue("AtkCount").Overwrite(new Core.Data.Value.Integer(data.AtkCount));
            card.GetValue("Reach").Overwrite(new Core.Data.Value.Integer(data.Reach));
            card.GetValue("AttackPriority").Overwrite(new Core.Data.Value.Integer(data.AttackPriority));
            card.GetValue("AntiBattleDestruction").Overwrite(new Core.Data.Value.Integer(data.AntiBattleDestruction));
            card.GetValue("Anima").Overwrite(new Core.Data.Value.String(data.AnimaSkill));
            card.GetValue("TimingA").Overwrite(new Core.Data.Value.String(data.AnimaTiming));
            card.GetValue("DescA").Overwrite(new Core.Data.Value.String(data.AnimaDesc));
            card.GetValue("Gimmick").Overwrite(new Core.Data.Value.String(no_gimmick_string));
            //ギミックスキルが存在しない場合にダミーを登録しているので、この人の処理を通す必要がある、
            card.GetValue("TimingG").Overwrite(new Core.Data.Value.String(data.GimmickTiming));
            card.GetValue("DescG").Overwrite(new Core.Data.Value.String(data.GimmickDesc));
            card.GetValue("Reality").Overwrite(new Core.Data.Value.Integer(data.Reality));
            card.GetValue("EffectId").Overwrite(new Core.Data.Value.Integer(data.EffectId));
            return card;
        }

        /// <summary>
        /// Builds one player object under the controller type's name, loads its cards, sets its
        /// life and profile values, then waits for its partner images.
        /// </summary>
        private IEnumerator AddPlayer(Core.Data.Manager manager,
            GameEngine.ControllerType id,
            Revolve.Models.PartnerDataModel partnerDataModel,
            Revolve.DataContainer.BattleUserDataModel battleUserDataModel,
            string LeaderCard,
            Revolve.Models.CardModel[] library)
        {
            // Default name, voice, partner image and costume are used when no partner data is
            // given. battleUserDataModel is read only when partnerDataModel is present.
            var name = this.GetPlayerName(id); //! プレイヤー名前
            var voice = "01_Minato";
            var PartnerId = "partner_001";
            var CostumeId = "001";
            var userName = string.Empty;
            if (partnerDataModel != null)
            {
                name = partnerDataModel.ModelData.Name;
                voice = partnerDataModel.ModelData.BattleVoiceName;
                PartnerId = partnerDataModel.ModelData.PartnerId;
                CostumeId = battleUserDataModel.PartnerCostumeId;
                userName = battleUserDataModel.UserName;
            }
            // Falls back to the controller type name, e.g. "PlayerTwo", when no user name is set.
            if (string.IsNullOrEmpty(userName))
            {
                userName = id.ToString();
            }
            var cardManager = manager.GetObject("Game/Card");
            var idText = id.ToString();
            manager.Set(idText, "Player", 0);
            var mine = manager.GetObject(idText);
            var myLibrary = mine.GetObject("Library");

            //MEMO カード読み込み処理
            for (int i = 0; i < library.Length; i++)
            {
                // The index is the current object count of Game/Card, which grows as cards are
                // injected there. Card ids therefore keep counting up across both players: with a
                // 30-card PlayerOne deck loaded first, PlayerTwo's cards start at 30.
                var cardObj = SetMonserData(library[i], cardManager.ObjectCount);
                var dataId = cardObj.GetValue("DataId");

                // HostName records the owning controller type, so a card in the shared Game/Card
                // list can be traced back to its player.
                cardObj.GetValue("HostName").Overwrite(new Core.Data.Value.String(idText));
                myLibrary.InstanceInjection(dataId.ValueToString(), cardObj);
                cardManager.InstanceInjection(dataId.ValueToString(), cardObj);
            }

            // MEMO ギミックセット回数は使うから読み込んでおく
            mine.GetValue("CurGmkSetCnt").Overwrite(new Core.Data.Value.Integer(0));
            // The current discard count starts from the player's own DiscardSetCnt value.
            mine.GetValue("CurDiscardSetCnt").Overwrite(mine.GetValue("DiscardSetCnt"));

            mine.GetValue("Name").Overwrite(new Core.Data.Value.String(name));
            int lifePoint = 0;
            int StartlifePoint = 0;

            // On a continue, Life resumes from the saved continue life while MaxLife stays at the
            // full life point. For example, PlayerLifePoint 20 with ContinuePlayerLifePoint 8
            // gives Life 8 and MaxLife 20. Otherwise both equal the life point, and any other
            // controller type leaves both at 0.
            switch (id)
            {
                case GameEngine.ControllerType.PlayerOne:
                    //残りライフ計算
                    {
                        if (GameEngine.Instance.BattleData.ContinueCount > 0)
                        {
                            lifePoint = GameEngine.Instance.BattleData.PlayerLifePoint;
                            StartlifePoint = GameEngine.Instance.BattleData.ContinuePlayerLifePoint;
                        }
                        else
                        {
                            lifePoint = StartlifePoint = GameEngine.Instance.BattleData.PlayerLifePoint;
                        }
                    }
                    break;
                case GameEngine.ControllerType.PlayerTwo:
                    if (GameEngine.Instance.BattleData.ContinueCount > 0)
                    {
                        lifePoint = GameEngine.Instance.BattleData.EnemyLifePoint;
                        StartlifePoint = GameEngine.Instance.BattleData.ContinueEnemyLifePoint;
                    }
                    else
                    {
                        lifePoint = StartlifePoint = GameEngine.Instance.BattleData.EnemyLifePoint;
                    }
                    break;
            }

            mine.GetValue("Life").Overwrite(new Core.Data.Value.Integer(StartlifePoint));
            mine.GetValue("MaxLife").Overwrite(new Core.Data.Value.Integer(lifePoint));
            mine.GetValue("Voice").Overwrite(new Core.Data.Value.String(voice));
            mine.GetValue("Image").Overwrite(new Core.Data.Value.String(PartnerId));
            mine.GetValue("LeaderCard").Overwrite(new Core.Data.Value.String(LeaderCard));
            mine.GetValue("UserName").Overwrite(new Core.Data.Value.String(userName));

            // RestrictAttackAnima is set to 1 for every player at load.
            mine.GetObject("System").GetValue("RestrictAttackAnima").Overwrite(new Core.Data.Value.Integer(1));

            // Waits for the partner images before this coroutine ends, so LoadingData continues
            // only once the player is complete.
            yield return GameEngine.Instance.StartCoroutine(LoadPartnerImage(id, PartnerId, CostumeId));

            yield return 0;
        }

        /// <summary>
        /// プレイヤー名を取得する
        /// </summary>
        /// <param name="playerType">プレイヤーの種類</param>
        /// <returns>名前</returns>
        string GetPlayerName(GameEngine.ControllerType playerType)
        {
            // Compares against the controller marked "Mine". The local player gets the Japanese
            // word for "self" and the other player the word for "opponent"; AddPlayer replaces
            // this with the partner name when partner data exists.
            var myType = GameEngine.Instance.GetControllerType("Mine");

            if (myType == playerType)
            {
                return "自分";
            }
            else
            {
                return "相手";
            }
        }

        /// <summary>
        /// データ読み込み開始
        /// </summary>
        /// <param name="act">完了時に実行したいメソッド</param>
        /// <returns></returns>
        private IEnumerator LoadingData(Revolve.DataContainer.BattleDataContainer battleData, System.Action act)
        {
            // Runs as a coroutine started from the Load state. act is called only at the very end,
            // after all data and images are in place.
            Debug.Log("Start Loading");
            yield return 0;

            // The enumerate and factory maps are set up once. If the factory is already set up,
            // the existing data Manager singleton is destroyed so this battle builds its data in a
            // fresh manager.
            if (!Core.Utility.Singleton<Core.Data.Enumerate>.Instance.IsSetup)
            {
                yield return Core.Utility.Singleton<Core.Data.Enumerate>.Instance.Setup("DIEnumerateMap").StartAsCoroutine();
            }
            if (!Core.Utility.Singleton<Core.Data.Factory>.Instance.IsSetup)
            {
                yield return Core.Utility.Singleton<Core.Data.Factory>.Instance.Setup("DIDataMap").StartAsCoroutine();
            }
            else
            {
                Core.Utility.Singleton<Core.Data.Manager>.Destroy();
            }

            // Polls once per frame until the engine has started.
            while (!GameEngine.Instance.IsStarted) { yield return 0; }

            Revolve.Utility.FadeSceneTransition.Instance.UpdateProgress(0.1f);

            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

            List<string> keys = new List<string>();

            // Collects each distinct card image id from both decks. The Where is evaluated lazily
            // while keys grows, so duplicates within one deck are skipped too: ids A, B, A
            // followed by B, C give A, B, C.
            foreach (var result in battleData.UserDeckCardList.Select(cardModel => cardModel.ToCommonCardData().ImageId).Where(result => !keys.Exists(x => result == x)))
            {
                keys.Add(result);
            }

            foreach (var result in battleData.EnemyDeckCardList.Select(cardModel => cardModel.ToCommonCardData().ImageId).Where(result => !keys.Exists(x => result == x)))
            {
                keys.Add(result);
            }

            GameObject imagePool = new GameObject("ImagePool");
            imagePool.AddComponent<ImagePool>();

            //各カードのラベル表示用画像ダウンロード
            Revolve.Utility.FadeSceneTransition.Instance.UpdateProgress(0);
            // Each id loads an Anima texture and a small thumbnail sprite, stored under "Anima/id"
            // and "ThumbSmall/id".
            for (int i = 0; i < keys.Count; i++)
            {
                var key = keys[i];
                var dPath = string.Format("Anima/{0}", key);
                var sPath = string.Format("ThumbSmall/{0}", key);
                Debug.Log("LoadImage:" + key);
                yield return GameEngine.Instance.StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Card.LoadAnima(key, s =>
                {
                    ImagePool.Instance.AddTextureDirect(dPath, s.texture);
                }));

                yield return GameEngine.Instance.StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Card.LoadThumbSmall(key, s =>
                {
                    ImagePool.Instance.AddSpriteDirect(sPath, s);
                }));

                // Progress is computed before the current key is counted, so with 4 keys it
                // reports 0, 0.25, 0.5 and 0.75, then 1 after the loop.
                float prc = (float)i / (float)keys.Count;
                Revolve.Utility.FadeSceneTransition.Instance.UpdateProgress(prc);
            }
            Revolve.Utility.FadeSceneTransition.Instance.UpdateProgress(1);

            yield return 0;

            // Without battle field data, a default is created: background bg_011, and BGM_04 in
            // Single mode. Otherwise one of the two _battleBgms is picked by Random.Range, whose
            // upper bound is exclusive, giving index 0 or 1.
            if (GameEngine.Instance.BattleData.BattleFieldData == null)
            {
                Assets.CRISoundPlayer.BgmTypeEnum bgmID;
                bgmID = Assets.CRISoundPlayer.BgmTypeEnum.BGM_04;

                if(GameEngine.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single)
                {
                    var idx = UnityEngine.Random.Range(0, _battleBgms.Length);
                    bgmID = _battleBgms[idx];
                }
                GameEngine.Instance.BattleData.SetBattleFieldData(new Revolve.DataContainer.BattleFieldDataModel
                {
                    Bg = "bg_011",
                    Bgm = bgmID.ToString(),
                });
            }

            // The background texture is stored under the "BG" key.
            yield return GameEngine.Instance.StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Adv.LoadBg(battleData.BattleFieldData.Bg, d =>
            {
                ImagePool.Instance.AddTextureDirect("BG", d);
            }));

            //MEMO ドロップ画像処理
            var dropMaster = Revolve.Models.MasterGoldTypeModel.GetAllModel();

            // Drop images for every gold type master entry are loaded one after another.
            foreach (var model in dropMaster)
            {
                yield return GameEngine.Instance.StartCoroutine(ImagePool.Instance.AddTexture(model.ModelData.ImagePath));
            }

            Debug.Log("MineDeck:" + Newtonsoft.Json.JsonConvert.SerializeObject(battleData.UserDeckCardList.Select(x => x.ModelData.CardId).ToArray()));
            Debug.Log("OpDeck:" + Newtonsoft.Json.JsonConvert.SerializeObject(battleData.EnemyDeckCardList.Select(x => x.ModelData.CardId).ToArray()));

            // Players are added after the Game object exists, PlayerOne first; this order decides
            // which player's cards get the lower DataIds.
            manager.Set("Game", "Game", 0);
            yield return GameEngine.Instance.StartCoroutine(AddPlayer(manager, GameEngine.ControllerType.PlayerOne, battleData.PartnerData, battleData.UserData, battleData.UserLeaderCardId, battleData.UserDeckCardList.ToArray()));
            yield return GameEngine.Instance.StartCoroutine(AddPlayer(manager, GameEngine.ControllerType.PlayerTwo, battleData.EnemyPartnerData, battleData.EnemyData, battleData.EnemyLeaderCardId, battleData.EnemyDeckCardList.ToArray()));

            // The anima and trigger maps load in parallel, and the enchant map loads only after
            // both have finished.
            yield return Observable.WhenAll(SkillProcess.Setup("10_AnimaMap"), GimmickProcess.Setup("20_TriggerMap")).StartAsCoroutine();
            yield return EnchantProcess.Setup("30_EnchantMap").StartAsCoroutine();

            // Game/Turn is replaced by PlayerOne's object and TurnPlayer is set to match, so
            // PlayerOne takes the first turn.
            manager.RemoveObject("Game/Turn");
            manager.GetObject("Game").AddObject("Turn", manager.GetObject(GameEngine.ControllerType.PlayerOne.ToString()));
            Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").Overwrite(new Core.Data.Value.String(GameEngine.ControllerType.PlayerOne.ToString()));
            BattleLogUI.Instance.Clear();
            Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.BGMStop();
            // Runs the callback passed from the Load state, which reports that loading is
            // complete.
            act();
        }

        IEnumerator LoadPartnerImage(GameEngine.ControllerType controllerType, string partnerId, string costumeId)
        {
            // Each face index in LoadPartnerFace loads a bust shot keyed by controller type and
            // index, e.g. "PlayerOne/1".
            foreach (var i in LoadPartnerFace)
            {
                yield return Revolve.Utility.Resource.AssetBundleHelper.Partner.LoadIngameBustshot(partnerId, costumeId, i, s =>
                {
                    ImagePool.Instance.AddSpriteDirect(string.Format("{0}/{1}", controllerType.ToString(), i), s);
                });
            }

            // The cut-in always uses costume "001", whatever costumeId is.
            yield return Revolve.Utility.Resource.AssetBundleHelper.Partner.LoadCutin(partnerId, "001", s =>
            {
                ImagePool.Instance.AddSpriteDirect(string.Format("{0}/Cutin", controllerType.ToString()), s);
            });

            // The thumbnail becomes the "<controller>/Icon" sprite.
            yield return GameEngine.Instance.StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Partner.LoadThumbnail(partnerId, costumeId, s =>
            {
                ImagePool.Instance.AddSpriteDirect(string.Format("{0}/Icon", controllerType.ToString()), s);
            }));
        }
    }
}
