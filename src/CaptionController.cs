/*
 * Turns two kinds of UIController process entries into battle-log popups shown through
 * BattleInfoView. A "Caption" entry shows a card's name with the entry's text. A "GameEndCaption"
 * entry shows a fixed title with a message chosen by GameEngine's end type. Every path through
 * both handlers ends with SendContinue, so the process flow continues even when nothing is shown.
 * The subscriptions are bound to this component, and the object itself is hidden once they are set
 * up.
 */
using System;
using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

public class CaptionController : global::UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Both subscriptions are created before the object is deactivated, and AddTo(this) disposes
	/// them only when this component is destroyed.
	/// </summary>
	private void Start()
	{
		global::Assets.Revolve.Scripts.Battle.View.UIController instance = global::Assets.Revolve.Scripts.Battle.View.UIController.Instance;
		global::UniRx.DisposableExtensions.AddTo<global::System.IDisposable>(global::UniRx.ObservableExtensions.Subscribe<JSONCommunicateObject>(global::UniRx.Observable.Select<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData, JSONCommunicateObject>(global::UniRx.Observable.Where<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData>(instance.PlayProcessAsObservable, (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Key == "Caption"), (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Jco), (JSONCommunicateObject x) =>
		{
			this.Play(x);
		}), this);
		global::UniRx.DisposableExtensions.AddTo<global::System.IDisposable>(global::UniRx.ObservableExtensions.Subscribe<JSONCommunicateObject>(global::UniRx.Observable.Select<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData, JSONCommunicateObject>(global::UniRx.Observable.Where<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData>(instance.PlayProcessAsObservable, (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Key == "GameEndCaption"), (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Jco), (JSONCommunicateObject x) =>
		{
			this.PlayGameEnd(x);
		}), this);
		this.gameObject.SetActive(false);
	}

	public void Play(global::Core.Command.Communication.JSONCommunicateObject captionText)
	{
		string value = captionText.GetValue("Text");
		string text = string.Empty;
		// Searches the payload's values collection for the literal "Card". When it is missing, the
		// caption is dropped entirely, including its "Text", but the flow still continues.
		if (global::System.Linq.Enumerable.FirstOrDefault<string>(captionText.values, (string x) => x == "Card") != null)
		{
			string uuid = captionText.GetValue("Card");
			// The "Card" value is used as an id into Data.Manager, and the card's "Name" becomes
			// the log title.
			global::Core.Data.Object @object = global::Core.Utility.Singleton<global::Core.Data.Manager>.Instance.GetObject(uuid);
			text = @object.GetValue("Name").ValueToString();
		}
		else
		{
			global::Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
			return;
		}
		// The title is the card name and the body is the "Text" value, shown without icons.
		SingletonMonoBehaviour<global::BattleInfoView>.Instance.ShowBattleLog(text, value, global::BattleLogView.BattleIconEnum.None, global::BattleLogView.BattleTitleIconEnum.None, 5f);
		global::Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
	}

	/// <summary>
	/// Picks the body text from GameEngine.ButtleEndType. Giveup, LibraryEmpty and LifeBeat insert
	/// the payload's "Text" value into their messages. TurnLimit and Disconnect use fixed messages.
	/// Any other end type leaves the message empty while the banner still appears.
	/// </summary>
	public void PlayGameEnd(global::Core.Command.Communication.JSONCommunicateObject captionText)
	{
		string message = string.Empty;
		switch (SingletonMonoBehaviour<global::GameEngine>.Instance.ButtleEndType)
		{
		case global::GameEngine.ButtleEndTypeEnum.Giveup:
			message = string.Format("{0}がギブアップしました。", captionText.GetValue("Text"));
			break;
		case global::GameEngine.ButtleEndTypeEnum.LibraryEmpty:
			message = string.Format("{0}がデッキ切れになりました。", captionText.GetValue("Text"));
			break;
		case global::GameEngine.ButtleEndTypeEnum.LifeBeat:
			message = string.Format("{0}のライフが0になりました。", captionText.GetValue("Text"));
			break;
		case global::GameEngine.ButtleEndTypeEnum.TurnLimit:
			message = "リミットターンに到達しました。";
			break;
		case global::GameEngine.ButtleEndTypeEnum.Disconnect:
			message = "ゲームが切断されました。";
			break;
		}
		// The title is the same for every end type, and only the body varies.
		string caption = "GAME SET！！";
		SingletonMonoBehaviour<global::BattleInfoView>.Instance.ShowBattleLog(caption, message, global::BattleLogView.BattleIconEnum.None, global::BattleLogView.BattleTitleIconEnum.None, 5f);
		global::Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
	}
}
