/*
 * Runs a tutorial battle step that asks the AI to summon. On its first run it resolves its string
 * settings, filling format placeholders from injected accessors when there are any. It then sends
 * one AISummon message through the communicator. After that it keeps breaking until a Continue
 * command arrives, and on that command it can name the next process. Arguments and accessors are
 * injected before running, and Setup makes the next run resolve the settings and send again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Process;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Command;
using Core.Command.Communication;

namespace Game.Battle.Tutorial
{
    public class AIProcessSummon : Core.Process.Behavior
    {
        /// <summary>
        /// Raw settings from ArgumentsInjection; they may hold format placeholders and are read
        /// only when a run initialises.
        /// </summary>
        string nextProcess;

        string key;
        string player;
        string position;
        string setType;

        /// <summary>
        /// Resolved copies used for the message and the next-process choice, refreshed whenever
        /// init is false.
        /// </summary>
        string _nextProcess;

        string _key;
        string _player;
        string _position;
        string _setType;
        bool init;

        List<IAccessor> formatValues;

        /// <summary>
        /// True once the AISummon message has gone out, while the step waits for the Continue
        /// reply.
        /// </summary>
        bool wait;

        protected internal override void Setup()
        {
            base.Setup();
            // Clearing init makes the next Processing call re-read the raw settings and send the
            // request again.
            init = false;
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            if (!init)
            {
                init = true;

                _nextProcess = nextProcess;

                _key = key;
                _player = player;
                _position = position;
                _setType = setType;

                if (formatValues != null)
                {
                    // Accessors go in the order InstanceInjection added them, so {0} is the first
                    // one injected; for example a key of "Card{0}" with a first accessor that
                    // formats as 12 becomes "Card12". Null or empty settings skip formatting and
                    // keep their copied value.
                    IAccessor[] args = formatValues.ToArray();
                    if (!string.IsNullOrEmpty(nextProcess))
                    {
                        _nextProcess = string.Format(nextProcess, args);
                    }
                    if (!string.IsNullOrEmpty(key))
                    {
                        _key = string.Format(key, args);
                    }
                    if (!string.IsNullOrEmpty(player))
                    {
                        _player = string.Format(player, args);
                    }
                    if (!string.IsNullOrEmpty(position))
                    {
                        _position = string.Format(position, args);
                    }
                    if (!string.IsNullOrEmpty(setType))
                    {
                        _setType = string.Format(setType, args);
                    }
                }
                // Starting with wait false sends this same call into the send branch below.
                wait = false;
            }

            ProcessResult result;
            if (wait)
            {
                result = ProcessResult.Break;

                if (param.communicator.HasCommand)
                {
                    // Each pending command is taken off the communicator; one with any other name
                    // is dropped and the step keeps breaking.
                    var msg = param.communicator.GetCommand();
                    var com = new JSONCommunicateObject();
                    com.ConvertFromJson(msg);

                    if (com.name == "Continue")
                    {
                        wait = false;
                        // Running lets the process move on; the next process is set only when one
                        // was configured.
                        result = ProcessResult.Running;
                        // 次プロセスを指定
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

                // Set before sending, so later calls wait for the reply instead of sending again.
                wait = true;

                var com = new JSONCommunicateObject();

                com.SetName("AISummon");
                com.SetValue("Key", _key);
                com.SetValue("Player", _player);
                com.SetValue("Position", _position);
                com.SetValue("Type", _setType);

                param.communicator.Send(com.ConvertToJson());
            }

            return result;
        }

        public override void InstanceInjection(string name, object instance)
        {
            if (formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            // The name is ignored and the instance is cast, so an instance that is not an
            // IAccessor throws InvalidCastException.
            formatValues.Add((IAccessor)instance);
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args == null)
            {
                return;
            }

            // A missing key leaves the earlier value untouched, and new values take effect only on
            // the next initialising run.
            var value = args.GetValue("Next");
            if (value != null)
            {
                nextProcess = value.ValueToString();
            }
            value = args.GetValue("Key");
            if (value != null)
            {
                key = value.ValueToString();
            }
            value = args.GetValue("Player");
            if (value != null)
            {
                player = value.ValueToString();
            }
            value = args.GetValue("Position");
            if (value != null)
            {
                position = value.ValueToString();
            }
            value = args.GetValue("Type");
            if (value != null)
            {
                setType = value.ValueToString();
            }
        }
    }
}
