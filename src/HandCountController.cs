/*
 * Shows the number of child objects under one player's hand entry in the data store. The label is
 * refreshed on every state event and when setup completes. Path swaps the player name for the
 * controller type once and then caches the result.
 */
using UnityEngine;
using Core.Data;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;
using Assets.Revolve.Scripts.Battle.View;
using UniRx;
using UnityEngine.UI;

/// <summary>
/// カードの量の管理
/// </summary>
public class HandCountController : MonoBehaviour {

	[SerializeField]
	private string path;					// プレイヤーの情報を持つパス
	[SerializeField]
 	private Text TextObject;				// テキスト
	private string _path = string.Empty;	// プレイヤー名を置き換えたパス
	string Path{get{
		// Built once and cached, so a later change to path is not picked up.
		if( string.IsNullOrEmpty( _path ) ){
			string[] names = path.Split( '/' );
			names[ 0 ] = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType( names[ 0 ] ).ToString();
			_path = string.Join( "/", names );
		}
		return _path;
	}}

	void Start(){

		UIController ui = UIController.Instance;

		// Any state event refreshes the count, whatever its key.
		ui.StateProcessAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ => {
            UpdateTurn();
        } ).AddTo( this );

		ui.SetupCompleteAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ => {
            UpdateTurn();
        } ).AddTo( this );
	}

	public void UpdateTurn(){
		Core.Data.Manager dataManager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
		Core.Data.Object hands = dataManager.GetObject( Path );
		TextObject.text = hands.ObjectCount.ToString();
	}
}
