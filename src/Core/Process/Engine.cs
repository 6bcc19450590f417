/*
 * Runs one current behavior per Processing call and switches between behaviors by name through the
 * injector. The observable returned by Setup must have emitted before Processing is called,
 * because Setup loads the asset bundle, creates the Entry behavior, connects the communicator and
 * creates the stack. A behavior that breaks while naming a next process is pushed, and it resumes
 * when the process it called finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UniRx;

using Core.Command;
using Core.Command.Communication;
using Core.DependencyInjection;

namespace Core.Process
{
	public class Engine
	{
		enum State
		{
			Play,
			Break,
			Stop,
		}
		State state = State.Stop;
		Behavior processBehavior;
		Communicator communicator;
		Injector injector;

		Stack<Behavior> processStack;

		public Engine()
		{
		}

		public IObservable<Unit> Setup(string key, string url)
		{
			injector = new InjectorAssetBundleMapping();
			return ((InjectorAssetBundleMapping)injector).LoadAssetBundle(key).Do(_ =>
			{
				processBehavior = injector.Injection<Behavior>("Entry");
				if (processBehavior != null)
				{
					state = State.Play;
				}

				communicator = Communicator.CreateLocalCommunicator();
				communicator.Connect(url);

				processStack = new Stack<Behavior>();
			}).Select(_ =>
			{
				return Unit.Default;
			});
		}


		public void SetupSocket(string key, string url, string RoomName)
		{


		}

		public void Processing()
		{
			// A pending communicator command wakes a Break state, so behaviors waiting on client
			// input run again.
			if (communicator.HasCommand && state == State.Break)
			{
				state = State.Play;
			}

			if (state == State.Play)
			{
				PlayState();
			}
		}

		void PlayState()
		{
			// A fresh param on each call means nextProcess and args only reflect what the current
			// behavior set during this Run.
			var param = new ProcessingParam();
			param.communicator = communicator;

			if (processBehavior != null)
			{
				if (processBehavior.Run(param) == Behavior.State.Finish)
				{
					if (param.nextProcess == null)
					{
						if (processStack.Count > 0)
						{
							// The popped behavior is still Playing, so its next Run continues
							// Processing where it broke, without calling Setup again.
							processBehavior = processStack.Pop();
						}
						else
						{
							state = State.Stop;
						}
					}
					else
					{
						processBehavior = injector.Injection<Behavior>(param.nextProcess, param.args);
					}
				}
				else
				{
					if (param.nextProcess == null)
					{
						state = State.Break;
					}
					else
					{
						processStack.Push(processBehavior);
						processBehavior = injector.Injection<Behavior>(param.nextProcess, param.args);
					}
				}
			}
		}

		public void Play()
		{
			state = State.Play;
		}

		public void Resume()
		{
			if (state == State.Break)
			{
				state = State.Play;
			}
		}

		public void Suspend()
		{
			if (state == State.Play)
			{
				state = State.Break;
			}
		}

		public void Stop()
		{
			state = State.Stop;
		}

		public int ProcessStackCount { get { return processStack.Count; } }
	}
}
