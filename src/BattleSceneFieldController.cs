/*
 * Plays the battle field presentation for one player. Setup caches that player's Anima objects
 * from the Manager data table, keyed by id string. Play shows the matching card and starts the
 * Animator with the anima id and the win flag. Finish is called when the animation ends: it
 * invokes BattleSceneFieldFinish and hides the object. Setup must run before Play is called with
 * any id other than -1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Command.Communication;
using UniRx;
using Core.Data;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;

// バトルフィールドの演出
public class BattleSceneFieldController : MonoBehaviour
{
	[SerializeField]
	private BattleUiCardController animas;
	[SerializeField]
	private Animator animator;
	// 対象のプレイヤー
	[SerializeField]
	private string player;

	private Dictionary<string, Core.Data.Object> cardIdList = new Dictionary<string, Core.Data.Object>();

	public System.Action BattleSceneFieldFinish { get; set; }

	public void Setup()
	{
		// カードのツールチップのAnmaの項目を登録
		this.cardIdList.Clear();

		var table = Core.Utility.Singleton<Manager>.Instance.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(player).ToString());
		var animaAll = table.GetObject("Anima");
		var animaIds = animaAll.GetObjectKeys();
		if (animaIds != null) {
			foreach(var id in animaIds) {
				var anima = animaAll.GetObject(id);
				// Add throws on a duplicate key, so the Clear at the start keeps repeated Setup
				// calls from colliding with each other.
				this.cardIdList.Add(id, anima);
			}
		}
	}

	public void Play(int animaId, bool win)
	{
		if (animaId != -1) {
			// The key is the id as text, so Play(3, true) looks up "3". An id that Setup never
			// registered throws here.
			var anima = this.cardIdList[animaId.ToString()];
			animas.Setup(anima, null);
			animas.gameObject.SetActive(true);
		} else {
			// An id of -1 means there is no anima card: the card view is hidden, but the field
			// animation still plays with Anima set to -1.
			animas.gameObject.SetActive(false);
		}

		this.gameObject.SetActive(true);
		this.animator.SetInteger("Anima", animaId);
		this.animator.SetBool("Win", win);
	}

	// リソースからサウンドを参照用のキー名に変換
	public string GetKey(int animaId)
	{
		return string.Format("{0}/Anima/{1}", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(this.player), animaId);
	}

	// アニメーション終了時に呼ばれる
	public void Finish()
	{
		if (this.BattleSceneFieldFinish != null) {
			this.BattleSceneFieldFinish.Invoke();
		}
		this.gameObject.SetActive(false);
	}
}
