/*
 * Toggles the my-page duel mode. The listed buttons and the partner data panel are enabled
 * together in duel mode and disabled in normal mode, and both start disabled. Onstory fades to the
 * Adv scene over 0.3 seconds.
 */
using System.Collections.Generic;
using Revolve.Utility;
using UnityEngine;
using UnityEngine.UI;

public class MyPageMultiButtonController : MonoBehaviour
{
	[SerializeField]
	private List<Button> ignoreButtons;
	[SerializeField]
	private MyPagePartnerDataButtonController partnerDataController;
    private SceneNameEnum Next = SceneNameEnum.Adv;
    
    void Start()
	{
		SetEnableButtons(false);
		partnerDataController.SetActive(false);
	}

	public void OnDuel()
	{
		SetEnableButtons(true);
		partnerDataController.SetActive(true);
	}
	
	public void OnNormal()
	{
		SetEnableButtons(false);
		partnerDataController.SetActive(false);
	}

	public void Onstory()
	{
	    FadeSceneTransition.Instance.FadeChangeScene(Next, 0.3f);
    }

	/// <summary>
	/// ボタンの有効無効切り替え
	/// </summary>
	/// <param name="isEnable"></param>
	void SetEnableButtons(bool isEnable)
	{
		// Only the Button component is toggled, so the buttons stay visible while they cannot be
		// clicked.
		foreach (var button in ignoreButtons)
		{
			button.enabled = isEnable;
		}
	}
}
