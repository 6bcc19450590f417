/*
 * Test component that builds the data factory and manager singletons in Awake and logs a life
 * value through several accessor forms. It then offers two test methods, one parsing and
 * processing calculator expressions and one running a skill process. Both methods read paths such
 * as "Mine/Life" and "Mine/Library/0", so they depend on Awake having run first.
 */
using Core.Data.Value.Accessor;
using Core.Utility;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game.Battle.Effect.Action;
using static GameEngine;
using Game.Battle;
using Core.Command.Communication;

public class ModuleTester : MonoBehaviour
{
	[SerializeField]
	private InputField calcFunc;

	[SerializeField]
	private Text output;

	private void Awake()
	{
		// The factory must be set up before Generate creates "Card5".
		Core.Utility.Singleton<Core.Data.Factory>.Instance.Setup("Battle/DIDataMap");
		Core.Utility.Singleton<Core.Data.Manager>.Instance.Set("Mine", "Player", 0);
		Core.Utility.Singleton<Core.Data.Manager>.Instance.Set("Op", "Player",0);
		Core.Data.Object cardObj = Core.Utility.Singleton<Core.Data.Factory>.Instance.Generate("Card5", 0);
		// The card stored here is the one whose State SkillProcessTest later overwrites.
		Core.Utility.Singleton<Core.Data.Manager>.Instance.InsertObject("Mine/Library/0", cardObj);

        Game.Battle.SkillProcess.Setup("Battle/DIEffectMap");

        Debug.Log("Mine/Life="+Singleton<Core.Data.Manager>.Instance.GetValue("Mine/Life"));
		
		IAccessor reference = new Reference("Mine/Life");
		Debug.Log("Ref Mine/Life="+reference.ToString());
		
		// The Reference goes in as a format argument, so its ToString supplies the text.
		string str = String.Format("string format text Mine/Life={0}", reference);
		Debug.Log(str);

		str = String.Format("string array format text Mine/Life={0} Const={1}", new object[] { reference, new Constant(100) });
		Debug.Log(str);

	}

	public void TestActionCalculator()
	{
		// Each expression gets a fresh Calculator and is processed with a null parameter.
		Calculator cal = new Calculator();
		cal.Parse("'R'Mine/Life'O'='C'1000");
		cal.Processing(null);

		cal = new Calculator();
		cal.Parse("'R'Mine/Life'O'='R'Mine/Life'O'+'C'1000");
		cal.Processing(null);

		cal = new Calculator();
		cal.Parse("'R'Mine/Life'O'='R'Mine/Life'O'+'C'1000'O'*'OC'Mine'O'-'C'1000'O'/'OC'Mine'O'*'C'10");
		cal.Processing(null);

		cal = new Calculator();
		cal.Parse("'R'Mine/Life'O'='R'Mine/Life'O,1'+'C'1000'O'*'C'2'O'-'C'10000");
		cal.Processing(null);
	}

	public void SkillProcessTest()
	{
		Core.Process.ProcessingParam param = new Core.Process.ProcessingParam();
		param.communicator = Core.Command.Communication.Communicator.CreateLocalCommunicator();
		param.communicator.Connect("Test");

		// This second local communicator connects to the same "Test" name and sends the "Continue"
		// message before the third Run.
		Core.Command.Communication.Communicator communicator = Core.Command.Communication.Communicator.CreateLocalCommunicator();
		communicator.Connect("Test");

		SkillProcess process = new SkillProcess(ControllerType.PlayerOne);
		process.Run(param);

		// Changing the card's State and calling Reset lets the second Run start over under
		// different data.
		Singleton<Core.Data.Manager>.Instance.GetValue("Mine/Library/0/State").Overwrite(new Core.Data.Value.String("Anima"));
		process.Reset();

		process.Run(param);

		JSONCommunicateObject jsonObj = new JSONCommunicateObject();
		jsonObj.SetName("Continue");
		
		communicator.Send(jsonObj.ConvertToJson());

		process.Run(param);
	}


}
