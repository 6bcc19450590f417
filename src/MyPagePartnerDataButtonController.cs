/*
 * Shows or hides the partner data panel by playing open or close on every listed Animator. The
 * result is tracked in isHide, which lets the arrow toggle and lets deactivation close only a
 * panel that is open.
 */
using UnityEngine;

public class MyPagePartnerDataButtonController : MonoBehaviour
{
	[SerializeField] private Animator[] animators;
	[SerializeField] private GameObject activeObject;
	public bool isHide = true;

	private static readonly int hashOpenAnime = Animator.StringToHash("open");
	private static readonly int hashCloseAnime = Animator.StringToHash("close");

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// 開くアニメ実行.
	/// </summary>
	public void PlayOpen()
	{
		foreach (var animator in animators)
		{
			animator.Play(hashOpenAnime);
		}
		isHide = false;
	}

	/// <summary>
	/// 閉じるアニメ実行.
	/// </summary>
	public void PlayClose()
	{
		foreach (var animator in animators)
		{
			animator.Play(hashCloseAnime);
		}
		isHide = true;
	}
	/// <summary>
	/// アローのクリック時
	/// </summary>
	public void OnArrowClick()
	{
		if (isHide)
		{
			PlayOpen();
		}
		else
		{
			PlayClose();
		}
	}

	/// <summary>
	/// Activating always plays open. Deactivating plays close only when isHide is false, so
	/// repeated normal-mode calls do not replay the close animation.
	/// </summary>
	public void SetActive(bool isActive)
	{
		activeObject.SetActive(isActive);
		if (isActive)
		{
			PlayOpen();
		}
		else
		{
			if(!isHide)PlayClose();
			
		}
	}
}
