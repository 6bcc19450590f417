/*
 * Plays the tap sound on every click but forwards the click only when the named TransitionSystem
 * is found and unlocked; a null lookup drops the click.
 */
using Assets;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// TransitionSystemにロックされているとイベント処理を切ってしまうボタン
/// </summary>
public class TransitionLockButton : Button
{
	public string checkTransitionName = string.Empty;	//!< ロック取得するTransitionSystemの名前

	//! @brief PointerClickイベント
	public override void OnPointerClick (PointerEventData eventData)
	{
		SingletonMonoBehaviour<CRISoundPlayer	>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_01);
		var system = TransitionSystem.getInstance (checkTransitionName);
		if (system != null && system.getLockState () == false) {
			base.OnPointerClick (eventData);	
		}
	}
}
