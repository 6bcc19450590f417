/*
 * Drives one battle effect-resolution step as a resumable state machine over per-player skill,
 * gimmick and enchant sub-processes, plus a wrapper that runs an injected action behind an
 * optional condition. Processing is called repeatedly. Each call either returns Break to pause,
 * waiting on client commands read from param.communicator, or returns Running once the effects,
 * the gimmick checks and any triggered gimmick have resolved. Flags set by ArgumentsInjection
 * choose the entry path, and Setup and Cleanup reset the sub-processes and the per-run indices.
 * Progress is shared through the data Manager singleton under keys such as Game, PreGimmickTemp
 * and Local.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Core.Command.Communication;
using Core.Process;
using Core.DependencyInjection;
using Core.Utility;

using Core.Data;
using Core.Data.Value;


namespace Game.Battle.Effect
{ 
    public class EffectProcess:Core.Process.Behavior
    {
        /// <summary>
        /// Index 0 holds PlayerOne's process and index 1 holds PlayerTwo's; the code indexes all
        /// three arrays with a ControllerType cast to int.
        /// </summary>
        SkillProcess[] skillProcess = new[] { new SkillProcess(GameEngine.ControllerType.PlayerOne), new SkillProcess(GameEngine.ControllerType.PlayerTwo) };
        GimmickProcess[] gimmickProcess = new[] { new GimmickProcess(GameEngine.ControllerType.PlayerOne), new GimmickProcess(GameEngine.ControllerType.PlayerTwo) };
        EnchantProcess[] enchantProcess = new[] { new EnchantProcess(GameEngine.ControllerType.PlayerOne), new EnchantProcess(GameEngine.ControllerType.PlayerTwo) };
        /// <summary>
        /// nextProcess, nextArgs and nextArgsName come from ArgumentsInjection and are handed to
        /// param when the step completes, so the engine moves on to that process.
        /// </summary>
        string nextProcess;
        Arguments nextArgs;

        string nextArgsName;

        /// <summary>
        /// isWait makes Processing return Break until a client command arrives. isRunEffect records
        /// that a sub-process needed more than one call, which triggers an UpdateWait round trip.
        /// </summary>
        bool isWait;

        bool isRunEffect;

        /// <summary>
        /// gimmickCheck is set once any gimmick condition has matched in this pass. gimmickWait
        /// comes from the arguments and decides whether a match pauses for client input.
        /// </summary>
        bool gimmickCheck;
        bool gimmickWait;

        /// <summary>
        /// isRunGimmick sends non-waiting calls to RunGimmick for runGimmickKey and
        /// runGimmickPlayer. ChageWait marks that a Charge process was requested and the gimmick's
        /// play message still has to be sent.
        /// </summary>
        bool isRunGimmick;
        GameEngine.ControllerType runGimmickPlayer;
        bool ChageWait;

        /// <summary>
        /// Set by ArgumentsInjection when RunGimmickKey is given, and consumed on the next
        /// Processing call, which starts that gimmick directly.
        /// </summary>
        bool isRunGimmickOnStart;

        string runGimmickKey = string.Empty;

        bool isRunGimmickPreStart;

        string preGimmickKey = string.Empty;
        GameEngine.ControllerType preGimmickPlayer;


        bool isInit;
        GameEngine.ControllerType turnPlayer;


        /// <summary>
        /// Progress through the two player passes (0, then 1) of the gimmick check and of the
        /// effect run. They are kept across calls so that a Break resumes with the same player.
        /// </summary>
        int gimmickCheckIndex;
        int runeffectIndex;



        /// <summary>
        /// Finished sub-processes are Reset so their next Run calls Setup again, while unfinished
        /// ones keep their progress. Gimmick activations are cleared for each player.
        /// </summary>
        protected internal override void Setup()
        {
            foreach(var skill in skillProcess)
            {
                if (skill.GetState == Behavior.State.Finish)
                {
                    skill.Reset();
                }
            }

            foreach (var gimmick in gimmickProcess)
            {
                if(gimmick.GetState == Behavior.State.Finish)
                {
                    gimmick.Reset();
                }
                gimmick.ResetGimmick();
            }

            foreach (var enchant in enchantProcess)
            {
                if (enchant.GetState == Behavior.State.Finish)
                {
                    enchant.Reset();
                }
            }

            isInit = false;

            base.Setup();

        }

        protected internal override void Cleanup()
        {
            isInit = false;
            base.Cleanup();
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            // Once GameResult is not None, the step does no work and returns Running, which
            // Behavior.Run treats as finished.
            if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GameResult != GameEngine.GameResultEnum.None)
                return ProcessResult.Running;

            ProcessResult result = Core.Process.Behavior.ProcessResult.Running;

            if (!isInit)
            {
                isInit = true;
                // The turn player is stored as text under Game/TurnPlayer and parsed by enum name;
                // an unknown name makes Enum.Parse throw.
                turnPlayer = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString());
                gimmickCheckIndex = 0;
                runeffectIndex = 0;

            }
            if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GameResult != GameEngine.GameResultEnum.None)
                return ProcessResult.Finish;



            // While the pre-gimmick flag is set, the first call creates PreGimmickTemp and marks
            // the states; later calls find the object and change nothing.
            if (isRunGimmickPreStart)
            {
                result = PreGimmickStart(param);
            }

            // The start flag is cleared here, so a gimmick key from the arguments is started only
            // once for each ArgumentsInjection that sets it.
            if (isRunGimmickOnStart)
            {
                isRunGimmickOnStart = false;
                return StartGimmick(param);
            }

            // StartGimmick sets this together with a Charge request and a Break, so this call
            // follows that process; sending the play message now completes the gimmick start.
            if (ChageWait)
                return UiRunGimmick(param);
            
            // While waiting, every call returns Break unless the communicator holds a command; the
            // command's name chooses how to resume.
            if (isWait)
            {
                result = ProcessResult.Break;

                if (param.communicator.HasCommand)
                {
                    string str = param.communicator.GetCommand();
                    JSONCommunicateObject obj = new JSONCommunicateObject();
                    obj.ConvertFromJson(str);

                    // The check index moves past the player whose gimmick check paused, and
                    // RunEffect resumes the check with the remaining player or completes the step.
                    if (obj.name == "CancelGimmick")
                    {
                        isWait = false;
                        isRunEffect = false;
                        gimmickCheck = false;
                        gimmickCheckIndex++;
                        result = RunEffect(param);
                    }

                    if (obj.name == "Continue")
                    {
                        isWait = false;
                        isRunEffect = false;
                        // After a gimmick has played, the unfinished sub-processes of both players
                        // are driven first, in array order. Any sub-process that does not finish
                        // sets isRunEffect and returns Break before RunGimmick is reached.
                        if (isRunGimmick)
                        {
                            foreach (var skill in skillProcess)
                            {
                                if (skill.GetState != Behavior.State.Finish)
                                {
                                    var skillresult = skill.Run(param);
                                    if (skillresult != Behavior.State.Finish)
                                    {
                                        isRunEffect = true;
                                        return Core.Process.Behavior.ProcessResult.Break;
                                    }
                                }
                            }

                            foreach (var gimmick in gimmickProcess)
                            {
                                if (gimmick.GetState != Behavior.State.Finish)
                                {
                                    var gimmickresult = gimmick.Run(param);
                                    if (gimmickresult != Behavior.State.Finish)
                                    {
                                        isRunEffect = true;
                                        return Core.Process.Behavior.ProcessResult.Break;
                                    }
                                }
                            }

                            foreach (var enchant in enchantProcess)
                            {
                                if (enchant.GetState != Behavior.State.Finish)
                                {
                                    var enchantresult = enchant.Run(param);
                                    if (enchantresult != Behavior.State.Finish)
                                    {
                                        isRunEffect = true;
                                        return Core.Process.Behavior.ProcessResult.Break;
                                    }
                                }
                            }

                            result = RunGimmick(param);

                        }
                        else
                        {
                            result = RunEffect(param);
                        }
                    }

                    if (obj.name == "UseGimmick")
                    {
                        string gimmickkey = obj.GetValue("Key");
                        // Player is parsed by enum name. The key and owner from the command
                        // replace any set from the arguments before the gimmick starts.
                        GameEngine.ControllerType player = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), obj.GetValue("Player"));

                        runGimmickKey = gimmickkey;
                        runGimmickPlayer = player;

                        result = StartGimmick(param);
                    }
                    
                }
            }
            else
            {
                if (isRunGimmick)
                {
                    result = RunGimmick(param);
                }
                else
                {
                    result = RunEffect(param);
                }
            }

            // The pre-gimmick step ends only in a call where the effect and check flow ran to
            // completion and returned Running.
            if (result == ProcessResult.Running && isRunGimmickPreStart)
            {
                result = PreGimmickEnd(param);
            }

            return result;
        }

        /// <summary>
        /// Activates the chosen gimmick in the owning player's GimmickProcess, which is selected by
        /// casting runGimmickPlayer to an index.
        /// </summary>
        void SetRunGimmick()
        {
            var gimmick = gimmickProcess[(int)runGimmickPlayer];
            gimmick.SetActiveGimmick(runGimmickKey);
        }

        /// <summary>
        /// 事前処理必要ならwaitにする
        /// </summary>
        ProcessResult PreGimmickStart(ProcessingParam param)
        {

            // PreGimmickTemp in the data Manager marks that the pre-gimmick step is open and
            // carries its Cancel flag, which PreGimmickEnd reads; its absence is what makes this
            // the first call.
            var  tempobj = Singleton<Manager>.Instance.GetObject("PreGimmickTemp");
            
            if (tempobj == null)
            {
                tempobj = new Core.Data.Object();
                Singleton<Manager>.Instance.Set("PreGimmickTemp", tempobj);
                tempobj.AddValue("Cancel", new Core.Data.Value.Boolean(false));

                Core.Data.Object gimmick = Singleton<Manager>.Instance.GetObject(preGimmickKey);
                gimmick.GetValue("State").Overwrite(new Core.Data.Value.String("PreGimmick"));

                var gameobj = Singleton<Core.Data.Manager>.Instance.GetObject("Game");
                gameobj.GetValue("BattleGameStatus").Overwrite(new Core.Data.Value.String("PreGimmick"));
                return ProcessResult.Break;

            }
            return ProcessResult.Running;
        }


        /// <summary>
        /// Closes the step opened by PreGimmickStart: it clears the gimmick's State, drops the flag
        /// and the temp object, and, unless Cancel was set to true in the meantime, reports
        /// PreGimmickEnd and sends UseGimmickUI with the key and player. It returns Running either
        /// way, so the step still completes.
        /// </summary>
        ProcessResult PreGimmickEnd(ProcessingParam param)
        {
            var tempobj = Singleton<Manager>.Instance.GetObject("PreGimmickTemp");
            if (tempobj != null)
            {
                Core.Data.Object gimmick = Singleton<Manager>.Instance.GetObject(preGimmickKey);
                gimmick.GetValue("State").Overwrite(new Core.Data.Value.String(string.Empty));

                

                isRunGimmickPreStart = false;
                var gameobj = Singleton<Core.Data.Manager>.Instance.GetObject("Game");
                
                Singleton<Manager>.Instance.Remove("PreGimmickTemp");
                if (!tempobj.GetValue("Cancel").ValueToBoolean())
                {
                    gameobj.GetValue("BattleGameStatus").Overwrite(new Core.Data.Value.String("PreGimmickEnd"));

                    JSONCommunicateObject json = new JSONCommunicateObject();
                    json.SetName("UseGimmickUI");
                    json.SetValue("Key", preGimmickKey);
                    json.SetValue("Player", preGimmickPlayer.ToString());
                    param.communicator.Send(json.ConvertToJson());
                }
                return ProcessResult.Running;
            }
            return ProcessResult.Running;

        }


        /// <summary>
        /// Enters gimmick mode for runGimmickKey. The wait flag is set so that, after the client
        /// plays the gimmick, a Continue command drives the sub-processes and then RunGimmick.
        /// </summary>
        ProcessResult StartGimmick(ProcessingParam param)
        {
            ProcessResult result = ProcessResult.Running;

            isWait = true;
            isRunEffect = false;
            gimmickCheck = false;

            isRunGimmick = true;


            SetRunGimmick();

            Core.Data.Object gimmick = Singleton<Manager>.Instance.GetObject(runGimmickKey);

            // A positive Level on an unsealed gimmick needs a Charge first. For example, Level 2
            // requests Charge with Count "2" and this player, while Level 0 or a sealed gimmick
            // plays at once.
            int level = gimmick.GetValue("Level").ValueToInteger();
            bool isSeal = gimmick.GetValue("IsSealGimmick").ValueToBoolean();

            var gameobj = Singleton<Core.Data.Manager>.Instance.GetObject("Game");
            gameobj.GetValue("BattleGameStatus").Overwrite(new Core.Data.Value.String("RunGimmick"));
            gameobj.RemoveObject("GimmickCard");
            gameobj.AddObject("GimmickCard", gimmick);

            gimmick.GetValue("ActiveGimmick").Overwrite(new Core.Data.Value.Boolean(true));
            if (level > 0 && !isSeal)
            {
                ChageWait = true;
                // Break with nextProcess set makes the Engine push the running behavior and inject
                // Charge with these arguments; the pushed behavior resumes once Charge finishes.
                param.nextProcess = "Charge";
                param.args = new ArgumentsContainer();

                Arguments args = new Arguments();
                args.Add("Count", "int", gimmick.GetValue("Level").ValueToString());
                args.Add("Player", "string", runGimmickPlayer.ToString());
                param.args.Set("Charge", args);

                ChageWait = true;
                result = ProcessResult.Break;
            }
            else
            {
                result = UiRunGimmick(param);
            }




            foreach (var skill in skillProcess)
            {
                if (skill.GetState == Behavior.State.Finish)
                {
                    skill.Reset();
                }
            }

            foreach (var gimmick2 in gimmickProcess)
            {
                if (gimmick2.GetState == Behavior.State.Finish)
                {
                    gimmick2.Reset();
                }
            }

            foreach (var enchant in enchantProcess)
            {
                if (enchant.GetState == Behavior.State.Finish)
                {
                    enchant.Reset();
                }
            }

            return result;
        }


        /// <summary>
        /// Asks the client to play the PlayGimmick prefab for the gimmick and breaks. StartGimmick
        /// set isWait, so nothing advances until a command arrives.
        /// </summary>
        ProcessResult UiRunGimmick(ProcessingParam param)
        {
            ChageWait = false;
            JSONCommunicateObject json = new JSONCommunicateObject();
            json.SetName("Play");
            json.SetValue("Prefab", "PlayGimmick");
            json.SetValue("Key", runGimmickKey);
            param.communicator.Send(json.ConvertToJson());

            return ProcessResult.Break;
        }


        ProcessResult RunGimmick(ProcessingParam param)
        {
            // Both pass indices restart here, so after the gimmick ends the effect passes and the
            // gimmick checks run again from the first player.
            gimmickCheckIndex = 0;
            runeffectIndex = 0;

            int gimmickIndex = (int)runGimmickPlayer;

            if (gimmickProcess[gimmickIndex].GimmickState(runGimmickKey) == Behavior.State.Finish)
            {
                gimmickProcess[gimmickIndex].ResetGimmick(runGimmickKey);
            }

            // An unfinished gimmick keeps gimmick mode on and breaks; later non-waiting calls
            // resume it through this method.
            if (gimmickProcess[gimmickIndex].RunGimmick(runGimmickKey,param) != Behavior.State.Finish)
            {
                isRunGimmick = true;
                return Core.Process.Behavior.ProcessResult.Break;
            }

            var gameobj = Singleton<Core.Data.Manager>.Instance.GetObject("Game");
            gameobj.RemoveObject("GimmickCard");


            // Tells the client the gimmick ended and waits; the following Continue finds
            // isRunGimmick false and goes to RunEffect.
            JSONCommunicateObject json = new JSONCommunicateObject();
            json.SetName("State");
            json.SetValue("Name", "GimmickEnd");
            param.communicator.Send(json.ConvertToJson());

            isWait = true;
            isRunGimmick = false;

            return Core.Process.Behavior.ProcessResult.Break;
        }


        /// <summary>
        /// Runs both players' skill, gimmick and enchant sub-processes, then the gimmick condition
        /// check, and finally hands over the next process. Each player pass stops on the first
        /// sub-process that has not finished and returns Break without advancing runeffectIndex.
        /// Sub-processes already at Finish are skipped, so a later call resumes exactly where it
        /// stopped.
        /// </summary>
        ProcessResult RunEffect(ProcessingParam param)
        {

            while (runeffectIndex < 2)
            {
                int index = 0;
                if (runeffectIndex == 0)
                {
                    // The first pass uses index 1 when the turn player is PlayerOne and index 0
                    // otherwise; the second pass uses the turn player cast to int. For example,
                    // with PlayerOne as turn player the first pass runs index 1.
                    index = (turnPlayer == GameEngine.ControllerType.PlayerOne) ? 1 : 0;
                }
                else
                {
                    index = (int)turnPlayer;
                }

                var skill = skillProcess[index];
                if (skill.GetState != Behavior.State.Finish)
                {
                    var result = skill.Run(param);
                    if (result != Behavior.State.Finish)
                    {
                        isRunEffect = true;
                        return Core.Process.Behavior.ProcessResult.Break;
                    }
                }


                var gimmick = gimmickProcess[index];
                if (gimmick.GetState != Behavior.State.Finish)
                {
                    var result = gimmick.Run(param);
                    if (result != Behavior.State.Finish)
                    {
                        isRunEffect = true;
                        return Core.Process.Behavior.ProcessResult.Break;
                    }
                }

                var enchant = enchantProcess[index];
                if (enchant.GetState != Behavior.State.Finish)
                {
                    var result = enchant.Run(param);
                    if (result != Behavior.State.Finish)
                    {
                        isRunEffect = true;
                        return Core.Process.Behavior.ProcessResult.Break;
                    }
                }

                runeffectIndex++;
            }

            // If any sub-process needed more than one call, the client is sent UpdateWait with a
            // 0.1 time and the step waits. A Continue command then clears isRunEffect and
            // re-enters with both passes done, so execution reaches the gimmick check.
            if (isRunEffect)
            {
                JSONCommunicateObject json = new JSONCommunicateObject();
                json.SetName("State");
                json.SetValue("Name", "UpdateWait");
                json.SetValue("Time", "0.1");
                param.communicator.Send(json.ConvertToJson());
            isWait = true;
                return ProcessResult.Break;
            }

            if (!gimmickCheck)
            {
                while (gimmickCheckIndex < 2)
                {
                    int index = 0;
                    if (gimmickCheckIndex == 0)
                    {
                        index = (turnPlayer == GameEngine.ControllerType.PlayerOne) ? 1 : 0;
                    }
                    else
                    {
                        index = (int)turnPlayer;
                    }

                    var gimmick = gimmickProcess[index];

                    gimmick.ResetGimmick();

                    Dictionary<GimmickBehavior, bool> result = gimmick.CheckGimmickCondition(); 

                    bool b = result.Any(x => x.Value);

                    UnityEngine.Debug.LogFormat("gimmickCheck:{0} {1}", (GameEngine.ControllerType)index, b);

                    // On a match with gimmickWait set, the client gets GimmickCheck with the wait
                    // time and the host player, and the index is kept so that CancelGimmick can
                    // step past this player. Without gimmickWait, the check only records the match
                    // and moves on.
                    if (b)
                    {
                        gimmickCheck = true;
                        if (gimmickWait)
                        {
                            JSONCommunicateObject json = new JSONCommunicateObject();
                            json.SetName("State");
                            json.SetValue("Name", "GimmickCheck");
                            json.SetValue("Time", SROptions.Current.ギミック操作待機時間.ToString());
                            json.SetValue("Host", ((GameEngine.ControllerType)index).ToString());
                            param.communicator.Send(json.ConvertToJson());
                            isWait = true;
                            return ProcessResult.Break;
                        }
                    }
                    gimmickCheckIndex++;

                }

            }
            else
            {
                if (gimmickWait)
                {
                    foreach (var gimmick in gimmickProcess)
                    {
                        gimmick.SetGimmickState(false);
                    }
                }
            }
            
            // Reached once the effect passes and the check finish without pausing. The configured
            // next process and its arguments go to param, and returning Running lets Run finish
            // this behavior.
            if (!string.IsNullOrEmpty(nextProcess))
            {
                param.nextProcess = nextProcess;

                if (nextArgs != null)
                {
                    param.args = new ArgumentsContainer();
                    
                    param.args.Set(nextArgsName, nextArgs);
                }
            }            

            return Core.Process.Behavior.ProcessResult.Running;

        }

        /// <summary>
        /// Reads optional arguments; any that are absent leave their fields unchanged. NextArgs
        /// holds JSON whose name becomes the argument set's key and whose keys each become a string
        /// argument. For example, JSON named Charge with a key Count yields a set Charge holding a
        /// string Count.
        /// </summary>
        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var obj = args.GetValue("Next");
                if (obj != null)
                {
                    nextProcess = obj.ValueToString();
                }

                obj = args.GetValue("NextArgs");
                if (obj != null)
                {
                    JSONCommunicateObject json = new JSONCommunicateObject();
                    json.ConvertFromJson(obj.ValueToString());

                    nextArgsName = json.name;

                    nextArgs = new Arguments();

                    foreach(string key in json.keys)
                    {
                        nextArgs.Add(key, "string", json.GetValue(key));
                    }
                    
                }

                obj = args.GetValue("GimmickWait");
                if(obj != null)
                {
                    gimmickWait = obj.ValueToBoolean();
                }

                obj = args.GetValue("RunGimmickKey");
                if (obj != null)
                {
                    runGimmickKey = obj.ValueToString();
                }

                obj = args.GetValue("RunGimmickPlayer");
                if (obj != null)
                {
                    runGimmickPlayer = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), obj.ValueToString());
                }

                obj = args.GetValue("PreGimmickKey");
                if (obj != null)
                {
                    preGimmickKey = obj.ValueToString();
                }

                obj = args.GetValue("PreGimmickPlayer");
                if (obj != null)
                {
                    preGimmickPlayer = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), obj.ValueToString());
                }



                // A non-empty pre-gimmick or run-gimmick key arms the matching flag. The flags are
                // only set here; Processing and PreGimmickEnd clear them.
                if (!string.IsNullOrEmpty(preGimmickKey))
                {
                    isRunGimmickPreStart = true;
                }


                if (!string.IsNullOrEmpty(runGimmickKey))
                {
                    isRunGimmickOnStart = true;
                }


            }
        }

        ProcessResult SendStateTurn(ProcessingParam param)
        {
            return ProcessResult.Break;
        }
    }
    /// <summary>
    /// Runs an injected action behind an optional condition and exposes its own local data under
    /// Local in the data Manager while it runs.
    /// </summary>
    public class EffectBehavior : Core.Process.Behavior
    {
        protected Condition.IModule condition;
        protected Core.Process.Behavior action;

        protected Core.Data.Object localValues;
        protected Core.Process.Behavior.ProcessResult result = Core.Process.Behavior.ProcessResult.Running;

        public EffectBehavior(){}

        public virtual void AddLocalObject(string name, Core.Data.Object obj)
        {
            if (localValues == null)
            {
                localValues = new Core.Data.Object();
            }
            localValues.AddObject(name, obj);
        }
        public virtual void AddLocalValue(string name, Core.Data.Value.Object obj)
        {
            if(localValues == null)
            {
                localValues = new Core.Data.Object();
            }
            localValues.AddValue(name, obj);
        }

        /// <summary>
        /// Resets the stored result so the condition is checked again. The action must already be
        /// injected as Act, because it is set up unconditionally.
        /// </summary>
        protected internal override void Setup()
        {
            result = Core.Process.Behavior.ProcessResult.Running;

            action.Setup();
        }
        
        protected internal override ProcessResult Processing(ProcessingParam param)
        {

            if (localValues != null)
            {
                Core.Data.Manager manager = Singleton<Core.Data.Manager>.Instance;
                // Local is published before the condition and the action so that both run with it
                // in place.
                manager.Set("Local", localValues);

            }
            bool b = true;

            // The condition is only checked while no result is stored, so after the action breaks,
            // later calls resume it without checking again. A false condition leaves result at
            // Running, which Run treats as finished, so the action is skipped.
            if (result == Core.Process.Behavior.ProcessResult.Running && condition != null)
            {
                    b = condition.Check();
            }

            if (b && action != null)
            {
                // The action's Processing is called directly, so the action's own Run state never
                // changes.
                result = action.Processing(param);
            }

            // Local is kept while the action is paused on Break and removed once the action
            // completes.
            if (localValues != null &&  result != Core.Process.Behavior.ProcessResult.Break)
            {
                Core.Data.Manager manager = Singleton<Core.Data.Manager>.Instance;
                manager.Remove("Local");

            }

            return result;
        }

        public override void InstanceInjection(string name, object instance)
        {
            // Other names are ignored, and a value of the wrong type for its name makes the cast
            // throw.
            switch (name)
            {
                case "Cond":
                    condition = (Condition.IModule)instance;
                    break;
                case "Act":
                    action = (Core.Process.Behavior)instance;
                    break;
                case "Local":
                    localValues = (Core.Data.Object)instance;
                    break;
            }
        }

        public override void ArgumentsInjection(Arguments args)
        {

        }

        
    }

    public class BehaviorContainer : LocalBehaviorContainer
    {

    }
}
