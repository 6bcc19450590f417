/*
 * Runs a card battle. On start it sets up the rule engine from the UI-Engine settings and opens a
 * local communicator. Each LateUpdate then advances the engine until a result is set or an
 * exception stops it. Each Update takes at most one communicator command and adds it to a log that
 * begins at the Setup state command; GetBattleEngineLog returns that log as a JSON array.
 * BattleData is created on first access, either by reusing an existing container or by building a
 * single-player setup. The end type and the result are write-once, so the first reason and result
 * reported stand.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using Core.Process;
using UniRx;
using System;
using Core.Command.Communication;
using Revolve.DataContainer;
using Core.Data;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Models;
using System.Collections.Generic;
using Core.Utility;
using LitJson;
using SPFX;

/// <summary>
/// バトルを統率するゲームエンジン管理クラス
/// </summary>
public class GameEngine : Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>
{
	/// <summary>
	/// 切断理由
	/// </summary>
	public enum ButtleEndTypeEnum{
		/// <summary>
		/// なし
		/// </summary>
		None=0,
		/// <summary>
		/// ライフがなくなった
		/// </summary>
		LifeBeat=1,
		/// <summary>
		/// 山札etc
		/// </summary>
		LibraryEmpty=2,
		/// <summary>
		/// ギブアップした
		/// </summary>
		Giveup=3,
        /// <summary>
        /// ターン上限に達した
        /// </summary>
        TurnLimit=5,
		/// <summary>
		/// 通信が切断された
		/// </summary>
		Disconnect=4,
		/// <summary>
		/// サーバーとピア側のjsonのハッシュが不一致した
		/// </summary>
		DataMissMatch = 6,
	}

	/// <summary>
	/// バトルの演算を分担するエンジンのコントローラー名
	/// </summary>
	public enum ControllerType
	{
		PlayerOne,
		PlayerTwo,
		Num
	}

	/// <summary>
	/// バトル結果
	/// </summary>
	public enum GameResultEnum
	{
		Win,
		Lose,
		Draw,
		None,
	}

	/// <summary>
	/// データツリーのオブジェクト名
	/// </summary>
	public enum ObjectKeyEnum
	{
		Game,
		Grave,
		PlayedCards,
		System,
	}

	/// <summary>
	/// プレイヤーのSystemの値名
	/// </summary>
	public enum SystemKeyEnum
	{
		RestrictPlayGimmick,
		RestrictAttackAnima,
		RestrictCharge,
		RestrictStartDraw,
		TurnAttackCount,
	}

	/// <summary>
	/// カードのCardStateの値
	/// </summary>
	public enum CardStateEnum
	{
		Grave,
		Remove,
	}

	/// <summary>
	/// 破壊時のカードのStateの値
	/// </summary>
	public enum BreakStateEnum
	{
		BattleBreakAnima,
		BreakAnima,
		BreakGimmick,
		AntiBreak,
		Remove,
	}

	public ControllerType ControllerName{get{ return BattleData.Controller; }}

	/// <summary>
	/// 切断理由
	/// </summary>
	private ButtleEndTypeEnum _buttleEndType = ButtleEndTypeEnum.None;

	/// <summary>
	/// 切断理由
	/// </summary>
	public ButtleEndTypeEnum ButtleEndType
	{
		get{ return _buttleEndType;}
		set{ 
			// Only the first non-None value is kept, so once a reason is recorded, later
			// assignments such as the Disconnect set after an engine error are ignored.
			if(_buttleEndType == ButtleEndTypeEnum.None)
				_buttleEndType = value;}
	}

	// 設定ファイル名
	private const string URL = "UI-Engine";

	// ゲームエンジン
	private Engine engine;

	// スパークイベント
	private IObservable<CLIPEVENTDATA> _sparkEventAsObservable;


	private BattleDataContainer _battleDataContenaer;
	private Communicator _communicator;

	public string GiveupControllerType = string.Empty;
    public bool GameReady = true;

	/// <summary>
	/// ゲーム結果
	/// </summary>
	private GameResultEnum _gameResult = GameResultEnum.None;

	// バトルログ
	private List<string> _battleLogList = new List<string>();

	private static string GetLogPath{ get; set; }

	/// <summary>
	/// クリップイベントイベント
	/// </summary>
	public IObservable<CLIPEVENTDATA> SparkEventAsObservable { 
		// Each get wraps the clip event stream in a new Publish().RefCount(). Subscribers of one
		// returned observable share a single handler registration, which is added on the first
		// subscribe and removed when the last one unsubscribes.
		get { return _sparkEventAsObservable.Publish().RefCount (); } 
	}

	/// <summary>
	/// バトルデータ
	/// </summary>
	public BattleDataContainer BattleData
	{
		get{
			// Created lazily on first read, so any caller, including ControllerName, can trigger
			// SetupBattleData.
			if(_battleDataContenaer ==null)
			{
				SetupBattleData();
			}
			return _battleDataContenaer;
		}
	}
    //--------------------------------------------
	// Unity methods.
	//--------------------------------------------

	/// <summary>
	/// バトル結果
	/// </summary>
	public GameResultEnum GameResult
	{
		get{ return _gameResult;}
	}

	public string GetBattleEngineLog()
	{
		// Serializes the logged command strings, in arrival order, as a JSON array.
		return JsonMapper.ToJson(_battleLogList.ToArray());
	}

	/// <summary>
	/// 初期化時の処理.
	/// </summary>
	protected override void OnAwake ()
	{
		// クリップイベント.
		_sparkEventAsObservable = Observable.FromEvent<SPFX.SPFXSystem.ClipEventEvent, CLIPEVENTDATA> (
			h => new SPFX.SPFXSystem.ClipEventEvent (h), 
			h => SPFX.SPFXSystem.ClipEventEventCallback += h, 
			h => SPFX.SPFXSystem.ClipEventEventCallback -= h);
	}

    /// <summary>
    /// 開始時の処理.
    /// </summary>
    protected override void OnStart()
    {
        // The log path sits under the persistent data path, with backslashes turned into forward
        // slashes.
        GetLogPath = Path.Combine(Application.persistentDataPath, "Log.log").Replace("\\", "/");
        // 設定ファイルからエンジンのセットアップを行います
        engine = new Engine ();

		// エンジンセットアップ
		engine.Setup("DIProcessMap", URL)
			.Subscribe(_ =>
			{
				// LateUpdate does not run the engine until setup has emitted and this flag is set.
				IsStarted = true;
			});
		
		// 通信セットアップ
		_communicator = Communicator.CreateLocalCommunicator();
		// The communicator connects under the same settings name that the engine was set up with.
		_communicator.Connect(URL);
        
    }

    [System.ComponentModel.DefaultValue(false)] public bool IsStarted { get; private set; }

    private bool isBattleStart;
    
	private bool isError = false;

	[SerializeField]
	ResultController resultController;

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void LateUpdate()
	{
		// Processing stops for good once a result is set or an exception has occurred.
		if(IsStarted && _gameResult == GameResultEnum.None && !isError)
		{
			try
			{
				engine.Processing();
			}
			catch(Exception e)
			{
				// Set first, so later frames skip processing while the error dialog is open.
				isError = true;
				Debug.LogException(e);

				LANLEDOR.TransitionSystem.TransitionSystem.closeDialog();

				string msg = string.Format("ゲームエンジンでエラーが発生しました。\n[{0}]", e.Message);
				LANLEDOR.TransitionSystem.TransitionSystem.openDialog("Dialog/SingleButtonDialog", msg);

				LANLEDOR.TransitionSystem.TransitionSystem.bindDialogPositiveButton(() =>
				{																		
					// These setters keep any earlier value, so an end reason or result that was
					// already recorded is not replaced here.
					ButtleEndType = ButtleEndTypeEnum.Disconnect;
					SetGameResult(GameResultEnum.Lose);
					resultController.Setup(isForceChange: true);
				});
			}
		}
    }

	// 毎フレームごとに呼ばれるUpdate
	//--------------------------------------------
	private void Update ()
	{
		#region　ログの記録

		// At most one command is taken per frame.
		if (_communicator.HasCommand)
		{
			var command = _communicator.GetCommand();
			// Before the battle starts, commands are dropped until a State command whose Name is
			// Setup arrives. That command becomes the first log entry, and every command after it
			// is logged.
			if (!isBattleStart)
			{
				JSONCommunicateObject json = new JSONCommunicateObject();
				json.ConvertFromJson(command);
				if (json.name == "State")
				{
					if (json.GetValue("Name") == "Setup")
					{
						isBattleStart = true;
						_battleLogList.Add(command);
					}
				}
			}
			else
			{
				_battleLogList.Add(command);
			}
		}
		#endregion
	}

	/// <summary>
	/// 自分発信の行動か
	/// </summary>
	/// <returns>"Mine" 自分 "Op" 他人</returns>
	public string GetController(ControllerType type)
	{
		return (type == ControllerName) ? "Mine":"Op";
	}
		
	/// <summary>
	/// コントローラータイプの取得
	/// </summary>
	/// <returns>The controller type.</returns>
	public ControllerType GetControllerType(string name)
	{
		// Exact enum names are parsed directly. "Mine" maps to the own controller and any other
		// string to the opposite one, so with PlayerOne as own, "Op" gives PlayerTwo.
		if(name == ControllerType.PlayerOne.ToString() || name == ControllerType.PlayerTwo.ToString())
			return (ControllerType)System.Enum.Parse(typeof(ControllerType), name);

		if(name == "Mine")
			return ControllerName;

		return ControllerName == GameEngine.ControllerType.PlayerOne ? ControllerType.PlayerTwo: ControllerType.PlayerOne;
	}

	/// <summary>
	/// バトルデータのセットアップ.
	/// </summary>
	private void SetupBattleData()
	{
		// すでに存在をしている
		_battleDataContenaer = SingletonMonoBehaviour<BattleDataContainer>.Instance;
		// An existing container is reused as is, and no deck or life data is generated for it.
		if(_battleDataContenaer != null)
		{
			// keepdestoryをはずす.
			_battleDataContenaer.UnKeepDestory();
			return;
		}
			
		// 一旦全部ぶち込む.
		var allCardList = CardModel.GetAllModel(false, CardModel.SortOption.eNone);

		// オブジェクト生成.
		var obj = new GameObject ();
		obj.name = "BattleDataContainer";
		// アタッチ.
		_battleDataContenaer = obj.AddComponent<BattleDataContainer>();

		List<string> allList = new List<string> ();

		// Takes the ids of the first 20 models returned by GetAllModel; these serve as the card
		// pool for both sides.
		for(int i = 0 ; i < 20 ; i ++)
		{
			if(allList.Count >= 20)
			{
				break;
			}
			var id = allCardList[i].ModelData.CardId;
			// 自分+NPC用
			allList.Add(id);
		}

		List<CardModel> allCardModelList = new List<CardModel> ();

		foreach(var cardId in allList)
		{
			CardModel model = new CardModel();
			model.Select(cardId.ToString());
			allCardModelList.Add(model);

		}

		// 山札
		ArrayMixer<CardModel> arrayMixer = new ArrayMixer<CardModel> (allCardModelList.ToArray ());
		// The same mixer is shuffled twice, giving the enemy and user decks separate orders of the
		// same 20 cards.
		arrayMixer.Mix ();
		_battleDataContenaer.SetEnemyDeckCardList(arrayMixer.ToList());

		// 山札
		arrayMixer.Mix ();
		_battleDataContenaer.SetUserDeckCardList(arrayMixer.ToList());

		// The leader is the last card of the unshuffled list, not the last card of either deck.
		_battleDataContenaer.UserLeaderCardId = allCardModelList.Last().ModelData.CardId;

		/////////////////////////////////
		// OutGameDataContainer処理.
		OutGameDataContainer outgameContainer = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
		if (outgameContainer == null) {
			GameObject outGameContainerObj = new GameObject ("OutGameDataContainer");
			outgameContainer = outGameContainerObj.AddComponent<OutGameDataContainer> ();
		}
		// Queues Title as the next scene, creating the out-game container first if none exists.
		outgameContainer.PushNextSceneNameEnum (SceneNameEnum.Title);
		/////////////////////////////////

		_battleDataContenaer.Controller = ControllerType.PlayerOne;
		// The generated setup plays as PlayerOne in Single mode, with 8000 life per side, a
		// 15-turn limit and a speed-clear turn of 10.
		_battleDataContenaer.BattleMode = BattleDataContainer.BattleModeEnum.Single;
		_battleDataContenaer.PlayerLifePoint = 8000;
		_battleDataContenaer.EnemyLifePoint = 8000;

        _battleDataContenaer.LimitTurn = 15;
        _battleDataContenaer.SpeedClearTurn = 10;

		_battleDataContenaer.UnKeepDestory ();
	}

	public void SetGameResult(GameResultEnum result)
	{
		// Only the first result is stored. For Room, FreeMatch and RankMatch it is also sent
		// through NetworkEngine, while Single mode sends nothing.
		if (_gameResult == GameResultEnum.None)
		{
			_gameResult = result;
			switch (BattleData.BattleMode)
			{
				case BattleDataContainer.BattleModeEnum.Room:
				case BattleDataContainer.BattleModeEnum.FreeMatch:
				case BattleDataContainer.BattleModeEnum.RankMatch:
					PhotonSingleton<NetworkEngine>.Instance.SendBattleResult(result);
					break;
			}
		}
	}

	public bool CheckMyObject(string key)
	{
		// The part before the first '/' names the controller. With PlayerOne as own, "Mine/Hand"
		// and "PlayerOne/Hand" give true and "PlayerTwo/Hand" gives false.
		var split = key.Split('/');
		ControllerType ctrlTyp = GetControllerType(split[0]);
		return ctrlTyp == ControllerName;
	}

	public CardModel GetCardmodel(Core.Data.Object card)
	{
		Revolve.Card.CardData cardData = new Revolve.Card.CardData()
		{
			Id                   = card.GetValue("Id").ValueToString(),
			ImageId              = card.GetValue("Image").ValueToString(),
			Name                 = card.GetValue("Name").ValueToString(),
			Element              = card.GetValue("Element").ValueToInteger(),
			Race                 = card.GetValue("Race").ValueToInteger(),
			Level                = card.GetValue("Level").ValueToInteger(),
			ChgCost              = card.GetValue("ChgCost").ValueToInteger(),
			AtkCost              = card.GetValue("AtkCost").ValueToInteger(),
			Power                = card.GetValue("Power").ValueToInteger(),
			AtkCount             = card.GetValue("AtkCount").ValueToInteger(),
			Reach                = card.GetValue("Reach").ValueToInteger(),
			AttackPriority       = card.GetValue("AttackPriority").ValueToInteger(),
			AntiBattleDestruction= card.GetValue("AntiBattleDestruction").ValueToInteger(),
			AnimaSkill           = card.GetValue("Anima").ValueToString(),
			AnimaDesc            = card.GetValue("DescA").ValueToString(),
			GimmicSkill          = card.GetValue("Gimmick").ValueToString(),
			GimmickDesc          = card.GetValue("DescG").ValueToString(),
		};

		// The returned model is chosen only by the Id value read from the object.
		CardModel cardModel = new CardModel();
		cardModel.Select(cardData.Id);
		return cardModel;
	}

}
