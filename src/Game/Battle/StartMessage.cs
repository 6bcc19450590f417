/*
 * Shows a start message and waits for the client to dismiss it. On its first pass after Setup, it
 * fills the next-process, player and name templates from the injected accessors, clears any
 * pending commands, and sends a "Play" command for the "StartMessage" prefab. It then returns
 * Break until a "Continue" command arrives, at which point it sets the next process if one is
 * given and returns Running.
 */
using Core.Command.Communication;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle
{
    public class StartMessage : Behavior
    {
        private string nextProcess;

        private string player;

        private string name;

        /// <summary>
        /// Filled in injection order, so the first accessor fills {0}, the second fills {1}, and so
        /// on.
        /// </summary>
        private List<IAccessor> formatValues;

        private bool init;


        /// <summary>
        /// Formatted copies of the raw templates, recomputed on the first pass after each Setup so
        /// the templates themselves stay unchanged.
        /// </summary>
        private string _nextProcess;
        private string _player;
        private string _name;

        private bool isWait = false;

        protected internal override void Setup()
        {
            base.Setup();
            // Clearing init makes the next pass redo the formatting, clear the queue and send the
            // message again.
            init = false;
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            if (!init)
            {
                init = true;
                _nextProcess = nextProcess;
                _player = player;
                _name = name;
                if (formatValues != null)
                {
                    // string.Format throws if a template names an index beyond the number of
                    // accessors.
                    var args = formatValues.ToArray();
                    if (!string.IsNullOrEmpty(nextProcess))
                    {
                        _nextProcess = string.Format(nextProcess, args);
                    }
                    if (!string.IsNullOrEmpty(player))
                    {
                        _player = string.Format(player, args);
                    }
                    if (!string.IsNullOrEmpty(name))
                    {
                        _name = string.Format(name, args);
                    }
                }

                // Drops any commands queued before the message is sent, so an earlier "Continue"
                // cannot end this wait.
                while (param.communicator.HasCommand)
                {
                    param.communicator.GetCommand();
                }
                isWait = false;
            }


            ProcessResult result = ProcessResult.Running;
            if (isWait)
            {
                result = ProcessResult.Break;
                if (param.communicator.HasCommand)
                {
                    var commandI = param.communicator.GetCommand();
                    var command = new JSONCommunicateObject();
                    command.ConvertFromJson(commandI);
                    // Any other command is consumed and ignored, and the step keeps returning
                    // Break.
                    if (command.name == "Continue")
                    {
                        isWait = false;
                        result = ProcessResult.Running;
                        if (!string.IsNullOrEmpty(_nextProcess))
                        {
                            param.nextProcess = _nextProcess;
                        }
                    }
                }
            }
            else
            {
                result = ProcessResult.Break;
                var command = new JSONCommunicateObject();
                command.SetName("Play");
                command.SetValue("Prefab", "StartMessage");
                command.SetValue("Player", _player);
                command.SetValue("Name", _name);
                param.communicator.Send(command.ConvertToJson());
                isWait = true;
            }
            return result;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var next = args.GetValue("Next");
                if (next != null)
                {
                    nextProcess = next.ValueToString();
                }
                var player = args.GetValue("Player");
                if (player != null)
                {
                    this.player = player.ValueToString();
                }
                var name = args.GetValue("Name");
                if (name != null)
                {
                    this.name = name.ValueToString();
                }
            }
        }

        public override void InstanceInjection(string name, object instance)
        {
            if (formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((IAccessor)instance);
        }
    }
}
