/*
 * Drives the card-target selection panel during battle. Start hides the panel and wires it to
 * UIController streams: a Card selection request for this user calls Setup one frame later,
 * sending a selection closes the panel, and the turn-end flag forces either a cancel or a random
 * pick. Setup gathers the candidate cards. After that, count changes in the UIController target
 * collection update the counter and OK button through ChangeText, which may also open a
 * confirmation popup. Close, Complite and Cancel end a selection: Complite sends the selected
 * DataIds, and Cancel calls PreCancel.
 */
using UnityEngine;
using System.Collections.Generic;
using Revolve.Utility.MonoBehaviour;
using Core.Command.Communication;
using Core.Utility;
using Core.Data;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;

public class SelectCardController : MonoBehaviour
{
    int MaxCount;
    int MinCount;
    [SerializeField]
    Text CheckText;
    [SerializeField]
    Button OkButton;
    [SerializeField]
    Button cancelButton;

    /// <summary>
    /// Candidates for the current selection. It is a HashSet, so a card reachable from several
    /// areas appears only once.
    /// </summary>
    HashSet<Core.Data.Object> objectList = new HashSet<Core.Data.Object>();
	private System.IDisposable updateTergetSelectReactiveCollection;
	/// <summary>
	/// PreData value of the current request. When it is non-empty, reaching the minimum count opens
	/// a confirmation popup, and turn end cancels instead of picking at random.
	/// </summary>
	private string PrePath = string.Empty;

	void Start()
	{
		this.gameObject.SetActive(false);
		Assets.Revolve.Scripts.Battle.View.UIController ui = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
		ui.SelectTergetProcessAsObservable	
			.Where(x => x.GetValue("Type") == "Card")
			.Where(x => ui.CheckUser(x))
			.DelayFrame(1)
			.Subscribe(x => 
                       {
				Setup(x, Int32.Parse(x.GetValue("Max")), Int32.Parse(x.GetValue("Min")));
			})
                    .AddTo( this );
                    
		ui.SendSelectTergetAsObservable
			.Subscribe(_ =>
			{
				Close();
			})
                    .AddTo( this );

        // Reacts only when isTurnEnd changes to true (DistinctUntilChanged), so one turn end
        // triggers this handler once.
        this.UpdateAsObservable()
            .Select(_ => ui.isTurnEnd)
            .TakeUntilDestroy(this)
            .DistinctUntilChanged()
            .Where( x => x == true)
            .Subscribe(_ =>
		{
			if (!string.IsNullOrEmpty(PrePath))
			{
				//キャンセルにする

				Cancel();
			}
			else
			{
				//ランダムで選択して送る
				List<Core.Data.Object> Keylist = new List<Core.Data.Object>(objectList);
				// Picks up to MinCount distinct candidates at random. Each pick is removed from
				// Keylist, and the loop stops early when no candidates remain. Example: five
				// candidates with MinCount 2 send two different DataIds joined by a comma.
				List<Core.Data.Object> resultlist = new List<Core.Data.Object>();

				for (int loop = 0; loop < MinCount; loop++)
				{
					int Index = UnityEngine.Random.Range(0, Keylist.Count);
					Core.Data.Object select = Keylist[Index];
					if (!resultlist.Exists((data) => { return data == select; }))
					{
						resultlist.Add(select);
						Keylist.Remove(select);
					}
					if (Keylist.Count <= 0)
					{
						break;
					}
				}

				Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendTergets(string.Join(",", resultlist.Select(x => x.GetValue("DataId").ValueToString()).ToArray()));
				Close();
			}
		})
                    .AddTo( this );
                    
        // Turn end and a gimmick reveal both cancel any confirmation popup still open from
        // ChangeText.
        ui.TurnEndSendAsObservable
            .TakeUntilDestroy( this )
            .Where( _ => lastBattlePopWindow != null)
            .Subscribe( _ =>
            {
                lastBattlePopWindow.Cancel();
                lastBattlePopWindow = null;
            });

        ui.GimmickCardShowAsObservable
            .TakeUntilDestroy( this )
            .Where( _ => lastBattlePopWindow != null)
            .Subscribe( _ =>
            {
                lastBattlePopWindow.Cancel();
                lastBattlePopWindow = null;
            });
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Setup(JSONCommunicateObject jco, int max, int min)
	{
        // Drops any confirmation popup left from an earlier request before the panel is reset and
        // shown.
        if (lastBattlePopWindow != null)
        {
            lastBattlePopWindow.Cancel();
            lastBattlePopWindow = null;
        }
		MaxCount = max;
		MinCount = min;
		ChangeText(0);
		this.gameObject.SetActive(true);
		bool mineAnima = jco.GetValueToBoolean("MineAnima");
		bool mineGimmick = jco.GetValueToBoolean("MineGimmick");
		bool opAnima = jco.GetValueToBoolean("OpAnima");
		bool opGimmick = jco.GetValueToBoolean("OpGimmick");
		bool mineHands = jco.GetValueToBoolean("MineHands");
		bool opHands = jco.GetValueToBoolean("OpHands");

        // When Cards is given, only the listed objects that exist can become candidates; otherwise
        // every card in each flagged area is a candidate.
        PrePath = jco.GetValue("PreData");
		string cards = jco.GetValue("Cards");
		List<Core.Data.Object> cardList = null;

		if (!string.IsNullOrEmpty(cards))
		{
			string[] keys = cards.Split(',');
			cardList = keys.Select(t => Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(t)).Where(obj => obj != null).ToList();
		}

		objectList.Clear();

		var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
		// Each flag adds the cards under the Mine or Op area (Anima, Gimmick or Hand). The area is
		// resolved to a controller name through GameEngine.GetControllerType, and its cards are
		// filtered by cardList.
		if (mineAnima)
		{
			Core.Data.Object anima = manager.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString() + "/Anima");
			foreach (string key in anima.GetObjectKeys())
			{
				Core.Data.Object newObject = anima.GetObject(key);
				if (cardList != null && !cardList.Exists(x => x == newObject))
				{
					continue;
				}
				objectList.Add(newObject);
			}
		}
		if (mineGimmick)
		{
			Core.Data.Object gimmick = manager.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString() + "/Gimmick");
			foreach (string key in gimmick.GetObjectKeys())
			{
                Core.Data.Object newObject = gimmick.GetObject( key);
				if (cardList != null && !cardList.Exists(x => x == newObject))
				{
					continue;
				}
				objectList.Add(newObject);
			}
		}
		if (opAnima)
		{
			Core.Data.Object anima = manager.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString() + "/Anima");
			foreach (string key in anima.GetObjectKeys())
			{
				Core.Data.Object newObject = anima.GetObject(key);
				if (cardList != null && !cardList.Exists(x => x == newObject))
				{
					continue;
				}
				objectList.Add(newObject);
			}
		}
		if (opGimmick)
		{
			Core.Data.Object gimmick = manager.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString() + "/Gimmick");
			foreach (string key in gimmick.GetObjectKeys())
			{
                Core.Data.Object newObject = gimmick.GetObject( key);
				if (cardList != null && !cardList.Exists(x => x == newObject))
				{
					continue;
				}
				objectList.Add(newObject);
			}
		}
		if (mineHands)
		{
			Core.Data.Object hand = manager.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString() + "/Hand");
			foreach (string key in hand.GetObjectKeys())
			{
				Core.Data.Object newObject = hand.GetObject(key);
				if (cardList != null && !cardList.Exists(x => x == newObject))
				{
					continue;
				}
				objectList.Add(newObject);
			}
		}
		if (opHands)
		{
			Core.Data.Object hand = manager.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString() + "/Hand");
			foreach (string key in hand.GetObjectKeys())
			{
				Core.Data.Object newObject = hand.GetObject(key);
				if (cardList != null && !cardList.Exists(x => x == newObject))
				{
					continue;
				}
				objectList.Add(newObject);
			}
		}
		cancelButton.gameObject.SetActive(false);
		OkButton.gameObject.SetActive(false);
		// With nothing to choose, the request completes at once and sends whatever the target
		// collection holds.
		if (objectList.Count == 0)
		{
			Complite();
			return;
		}

		// Tracks selection-count changes until the panel is disabled; Close also disposes this
		// subscription early.
		updateTergetSelectReactiveCollection = Assets.Revolve.Scripts.Battle.View.UIController.Instance.TergetSelectReactiveCollection.ObserveCountChanged(false)
			.TakeUntilDisable(this)
			.Subscribe(x =>
		{
			ChangeText(x);
		});

        // The first click on the cancel panel cancels the selection. ChangeText disposes this
        // subscription once a confirmation popup takes over.
        cancelPanelDisposable = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ObjectController>.Instance.cancelPlainController.CancelClickAsObservable()
            .TakeUntilDisable( this)
            .Take(1)
            .Subscribe( _ =>
            {
                Cancel();
            });
	}

    private BattlePopWindow lastBattlePopWindow = null;
    private IDisposable cancelPanelDisposable;

	private void ChangeText(int count)
	{
		CheckText.text = string.Format("{0} / {1}", count, MaxCount);



		// OK is enabled only when at least one card and at least MinCount cards are selected.
		// Example: with MinCount 2 and one card selected, the counter shows 1 / Max and OK stays
		// disabled.
		if (count <= 0)
		{
			OkButton.interactable = false;
		}
		else
		{
			bool isEnable = count >= MinCount;

			OkButton.interactable = isEnable;

			// With a PreData path, reaching the minimum asks for confirmation instead of relying
			// on OK. The message names the DescA effect text of Local/Card for CardSummoningTemp
			// or its DescG text for PreGimmickTemp, and otherwise asks a generic question.
			if (!string.IsNullOrEmpty(PrePath) && isEnable)
			{
				if (cancelPanelDisposable != null)
				{
					cancelPanelDisposable.Dispose();
					cancelPanelDisposable = null;
				}

				string msg = "効果を発動しますか？";
				switch( PrePath)
				{
					case "CardSummoningTemp":
                        msg = string.Format(R_M.Msg("8_2_4", "「{0}」\nの効果を発動しますか？"), GetCardSummoningTempEffectText());
                        break;
					case "PreGimmickTemp":
                        msg = string.Format(R_M.Msg("8_2_4", "「{0}」\nの効果を発動しますか？"), GetPreGimmickTempEffectText());
                        break;

				}
                // Only one popup is open at a time; while one is open, further count changes leave
                // it as it is.
                if (_battlePopupDisposable != null)
                {
                    return;
                }
					_battlePopupDisposable = Assets.Revolve.Scripts.Battle.View.UIController.Instance.BattlePopupAsObservable(R_M.Title("8_2_4", "発動確認"), "\n" + msg + "\n", "発動", "キャンセル")
						.Take(1)
						.Subscribe( x =>
						           {
							      	// Confirming completes the selection and locks all cards,
							      	// while declining cancels it. Either way the subscription is
							      	// released, so a later request can open a new popup.
							      	if( x)
									{
										Complite();
                                        ObjectController.Instance.AllCardLock();
									}else
									{
										Cancel();
									}
                                    if (_battlePopupDisposable != null)
                                    {
                                        _battlePopupDisposable.Dispose();
                                        _battlePopupDisposable = null;
                                    }
						});
                // Kept so that turn end, a gimmick reveal or a new Setup can cancel this popup.
                lastBattlePopWindow = FindObjectOfType<BattlePopWindow>();
			}
		}
	}
    IDisposable _battlePopupDisposable;

    private string GetCardSummoningTempEffectText()
	{
		Core.Data.Object card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
		return card.GetValue("DescA").ValueToString();
	}

	private string GetPreGimmickTempEffectText()
	{
		Core.Data.Object card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
		return card.GetValue("DescG").ValueToString();
	}

	public void Close()
	{
		if (updateTergetSelectReactiveCollection != null)
		{
			updateTergetSelectReactiveCollection.Dispose();
			updateTergetSelectReactiveCollection = null;
		}
        // The transition dialog is closed only while the game has no result.
        if (SingletonMonoBehaviour<GameEngine>.Instance.GameResult == GameEngine.GameResultEnum.None)
        {
            LANLEDOR.TransitionSystem.TransitionSystem.closeDialog();
        }
		this.gameObject.SetActive(false);
	}
	public void Complite()
	{
		Close();
		// Close runs first, so the count subscription is already gone when the DataIds in the
		// target collection are sent as one comma-separated string.
		Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendTergets(string.Join(",", Assets.Revolve.Scripts.Battle.View.UIController.Instance.TergetSelectReactiveCollection.Select(x => x.GetValue("DataId").ValueToString()).ToArray()));
    }
	public void Cancel()
	{
		Close();
		Assets.Revolve.Scripts.Battle.View.UIController.Instance.PreCancel();
		// Clears the reference without disposing it; the subscription also ends when Close
		// disables the panel, through TakeUntilDisable.
		cancelPanelDisposable = null;
	}
}
