/*
 * Mirrors one player's hand from the shared data store as a row of hand-card UI objects under
 * _elements. Start wires UIController streams (setup complete, turn and state changes, summon and
 * draw events) to UpdateHands. UpdateHands compares the store's child keys with _cardList, creates
 * and destroys cards, and reorders the list to match key order. Each change in the list's count
 * re-indexes the cards and rebuilds a drag watcher. The watcher forwards the first card that
 * reports a drag-state change, and that card decides which cards are locked.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Core.Data;
using Core.Utility;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using System;
using UnityEngine;

public class FieldHandsController : MonoBehaviour {

	[SerializeField]
	private RectTransform _elements;
	public RectTransform ElemenTransform{get {return _elements;}}
	/// <summary>
	/// Width of one card slot. Changing it re-indexes the cards, and new cards are placed using it.
	/// </summary>
	public FloatReactiveProperty ElementSize = new FloatReactiveProperty( 100 );
	[SerializeField]
	private string dataPath;	// 情報を持っているデータパス
	[SerializeField]
	public bool open;			// 見せるか
    public FieldController FieldCtrl;
	public int CardMax = 5;		// カードの表示数

	/// <summary>
	/// Key count seen by the last UpdateHands, or 0 when the store entry had no children.
	/// </summary>
	private int activeCount;
	public int ActiveCount{get {return activeCount;}}
	private ReactiveCollection<UIHandCardController> _cardList;
	public ReactiveCollection<UIHandCardController> CardListAsReactiveCollection {get {return _cardList;}}
	private Vector2 _cardSize;	// カードのサイズ
	

	public bool IsDrag;

	public readonly BoolReactiveProperty CardDragStateReactiveProperty = new BoolReactiveProperty(false);
	private readonly Subject<UIHandCardController> _dragHandCardSubject = new Subject<UIHandCardController>();
	public IObservable<UIHandCardController> OnDragHandCardAsObservable { get { return _dragHandCardSubject; } }

	// 自分かを判定
	bool IsMine{get{
		// Compares this player's controller type with that of "Mine". Only when they match is the
		// CancelSummon rollback wired up.
		return SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( PlayerName ) == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( "Mine" );
	}}

	// プレイヤー名
	string PlayerName{get{
		string[] names = dataPath.Split( '/' );
		// For a path "P1/Hands" this returns "P1". A path without '/' returns the whole string.
		return names[ 0 ];
	}}

	void Start(){
		_cardSize = UIController.Instance.GetCardSize();
		_cardList = new ReactiveCollection<UIHandCardController>();

		// 手札のカードが変わったら
		_cardList.ObserveCountChanged().Subscribe( _ => {
			// Add and Remove change the count, but Move does not, so a reorder alone does not fire
			// this.
			SetCardIds();
		} );

		// サイズが変わったら
		ElementSize.Subscribe( _ => {
			SetCardIds();
		} );

		UIController ui = UIController.Instance;

		// 自分の場合
		if( IsMine ){
			// アンロールを受け取ったら
			ui.PlayProcessAsObservable
				.Where( x => x.Key == "CancelSummon" )
				.Subscribe( _ => {
					// Cards still counted in the hand are not affected, only those with InCard
					// false.
					Rollback();
				} ).AddTo( this );
		}


		// 初期化完了
		ui.SetupCompleteAsObservable.Subscribe( _ =>{
			UpdateHands( false );
		} ).AddTo( this );
		// カード情報が変わったら
        ui.PlayProcessAsObservable
            .Where( x => x.Key == "Summoning" || x.Key == "SendMaterial")
            .Subscribe( _ => {
                UpdateHands( false );
            } ).AddTo( this );

		ui.PlayProcessAsObservable.Where( x => x.Key == "StartSummoning" ).Select( x => x.Jco.GetValue( "Key" ) ).Subscribe( x => {
			// The event's "Key" is matched against full card keys. The card is dropped at once,
			// without waiting for the next UpdateHands.
			UIHandCardController card = _cardList.FirstOrDefault( card1 => card1.Key == x );
			if(card){
				card.Reset();
				UnityEngine.Object.Destroy(card);
				_cardList.Remove(card);
			}
		}).AddTo(this);
		
		
	    // 誰かのターンになったら
        ui.StateProcessAsObservable
            .Select( x => {
                bool flg = false; 
                bool isMyturn = false; 
                // Only "Turn" can give myTurn true, when the event's "Host" maps to this player's
                // controller type. The other listed keys refresh with myTurn false, and unlisted
                // keys are filtered out.
                switch (x.Key){
                    case "Turn" : 
                        isMyturn = (SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( PlayerName ) == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( x.Jco.GetValue( "Host" ) ));
                        flg = true;
                        break;
	                case "OpTurn":          // 相手のターンが始まった
	                case "UpdateWait":      // 行動可能か変更された
	                case "GimmickCheck" :   // ギミックをチェック
	                case "UpdateUI" :       // UIを更新
	                case "GameSet": 
	                case "TurnEnd": 
		                flg = true;
		                break;
                }
                return new { Result = flg, MyTurn = isMyturn };
            } )
            .Where( x => x.Result )
	        .Subscribe( x => {
		        UpdateHands( x.MyTurn );
	        } ).AddTo( this );

		// ドローが完了したのが自分なら
		ui.CardDrawFinishAsObservable.Where( x => x == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( PlayerName ) ).Subscribe( _ => {
            UpdateHands( false );
        } );

		// ビューを更新
		ui.SelectTergetProcessAsObservable.Where( x => x.GetValue( "Type" ) == "Card" ).Where( x => ui.CheckUser( x ) ).Select( x => x.GetValueToBoolean( PlayerName + "Hands" ) ).Subscribe( x => {
			CardSelect( x );
		} ).AddTo( this );
		// ビューを更新
		ui.SendSelectTergetAsObservable.Subscribe( _ => {
			CardSelect( false );
		} ).AddTo( this );

        // Holds the current watcher so it can be disposed whenever the set of cards changes.
        System.IDisposable dragCheckDisposable = null;
        CardListAsReactiveCollection.ObserveCountChanged().Subscribe(_ =>
        {
            if (dragCheckDisposable != null){
                dragCheckDisposable.Dispose();
                dragCheckDisposable = null;
            }

            var dragLists = new List<IObservable<UIHandCardController>>();
            _cardList.ToList().ForEach(x =>
            {
                dragLists.Add(x.DragStateChangeAsObservable.Select(___ => x));
            });

            // Amb follows whichever card's stream fires first and Take(1) completes after it.
            // RepeatUntilDestroy then resubscribes, so each later drag change is caught until this
            // GameObject is destroyed.
            dragCheckDisposable = Observable.Amb(dragLists).Take(1).RepeatUntilDestroy(gameObject).Subscribe(x =>
            {
                _dragHandCardSubject.OnNext(x);
            });
        });

	    // カードがドラッグ中かどうかを管理
	    OnDragHandCardAsObservable.Subscribe(hand =>
	    {
		    // ドラッグ可能か
		    if ( hand.DragReadOnlyReactiveProperty.Value )
		    {
			    // ドラッグしているカードだけ選択できるようにする
			    foreach ( var card in _cardList.Where( x => x != hand ) )
			    {
				    // Only the card that reported can be dragged further; every other card is
				    // locked.
				    card.isLock = true;
			    }
			    hand.isLock = false;
		    }
		    else if ( !hand.isSummon )
		    {
			    // ドラッグできない => つまりユーザー操作の必要がない
			    // 誤操作防止のためにカードを選択出来ないようにする

			    // チュートリアルはロックしたままにする
			    if ( SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode == BattleDataContainer.BattleModeEnum.Tutorial )
			    {
				    for ( int i = 0; i < _cardList.Count; i++ )
				    {
					    var hc = _cardList[ i ];
					    hc.isLock = true;
				    }
			    }
			    else
			    {
				    // Outside the tutorial, a non-draggable card that is not summoning unlocks
				    // every card.
				    for ( int i = 0; i < _cardList.Count; i++ )
				    {
					    var hc = _cardList[ i ];
					    hc.isLock = false;
				    }
			    }
		    }
	    }).AddTo( this );
		
	}

	// ドラッグが始まったら
	public void StartDrag(){
		// Only sets the flag; card locks are not touched.
		IsDrag = true;
	}

	// ドラッグをやめた時
	public void EndDrag(){
		IsDrag = false;
	}

	// カードのインデックスを設定する
	public void SetCardIds(){
		// Only cards with InCard set are counted, in list order. With [a, b, c] where b has InCard
		// false, a gets 0 and c gets 1, while b keeps its old index.
		List<UIHandCardController> list = _cardList.Where( x => x.InCard ).ToList();
		for( int i = 0; i < list.Count; i++ ) {
			list[ i ].SetIndex( i );
		}
	}

	// 手札を更新
	public void UpdateHands( bool myTurn ){

		// データ更新
		string[] names = this.dataPath.Split( '/' );
		// Card keys are this converted path plus "/" plus the child key.
		names[ 0 ] = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( names[ 0 ] ).ToString();
		string dataPath = string.Join( "/", names );

		Core.Data.Object hands = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject( dataPath );		

		if( hands.ObjectCount > 0 ){
			List<string> keys = hands.GetObjectKeys().ToList();
			// 増えていたら追加
			foreach( string key in keys.Where( x => _cardList.FirstOrDefault( y => y.Key == dataPath + "/" + x ) == null ) ) {
				GameObject obj = Instantiate( UIController.Instance.GetHandCardUiPrefab );
				obj.transform.SetParent( _elements, false );					
				// The card is placed one slot past the last of CardMax slots. For 5 slots of 100,
				// x is 600.
				obj.transform.localPosition = new Vector3( CardMax * ElementSize.Value + ElementSize.Value ,0f, 0f );

				UIHandCardController uiHand = obj.GetComponent<UIHandCardController>();
				Core.Data.Object hand = hands.GetObject( key );
				uiHand.Setup( myTurn, hand, dataPath + "/" + key );
				uiHand.SetElemetSize( ElementSize.Value );
				uiHand.ShowSurface( open );
				uiHand.gameObject.SetActive(true);
				_cardList.Add( uiHand );
			}
			
			// 減っていたら削除
			List<UIHandCardController> destroyList = _cardList.Where( x => keys.Exists( y => dataPath + "/" + y == x.Key ) == false ).ToList();
			// Each card is reset before its object is destroyed and it leaves the list.
			for( int i = destroyList.Count - 1; i >= 0; i-- ){
				// 削除
				destroyList[ i ].Reset();
				UnityEngine.Object.Destroy( destroyList[ i ].gameObject );
				_cardList.Remove( destroyList[ i ] );
			}
			
			// データを更新
			activeCount = keys.Count;
			// Every card is set up again with fresh data and the current turn flag, so newly added
			// cards get a second Setup.
			for( int i = 0; i < _cardList.Count; i++ ) {
				UIHandCardController uiHandC = _cardList[ i ];
				Core.Data.Object hand = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject( uiHandC.Key );
				uiHandC.Setup( myTurn, hand, uiHandC.Key );
			}
			
			// 並び替え
			for( int i = keys.Count - 1; i >= 0; i-- ) {
				string key = keys[ i ];
				int index = -1;
				for( int j = 0; j < _cardList.Count; j++ ) {
					if( _cardList[ j ].Key == dataPath + "/" + key ) {
						index = j;
						break;
					}
				}

				if( index != -1 ) {
					_cardList.Move( index, 0 );
				}

			}
			
			// インデックスを更新
			SetCardIds();
		}
		else{
			// 減っていたら削除
			for( int i = _cardList.Count - 1; i >= 0; i-- ){
				// 削除
				_cardList[ i ].Reset();
				// With no children in the store, every card is reset, destroyed and removed. Going
				// from the end keeps unvisited indices stable.
				UnityEngine.Object.Destroy( _cardList[ i ].gameObject );
				_cardList.Remove( _cardList[ i ] );
			}
			activeCount = 0;
		}
	}

	// カードを操作できるようにする
	public void CardSelect( bool active ){
		// Applies the same tap mode to every card in the list.
		for( int i = 0; i < _cardList.Count; i++ ) {
			UIHandCardController card = _cardList[ i ];
			card.SetTapMode( active );
		}
	}


	public void Rollback(){
		var cards = _cardList.Where(x => !x.InCard).ToList();
		cards.ForEach(x => x.Rollback());
	}
}
