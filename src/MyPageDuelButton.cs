/*
 * Plays the open or close animation on this object's Animator and switches the multi-button
 * controller into duel or normal mode to match.
 */
using UnityEngine;

public class MyPageDuelButton : MonoBehaviour
{
	[SerializeField]
	private MyPageMultiButtonController buttonController;
	private GameObject eventSystem;
	private Animator animator;
	/// <summary>
	/// State names are hashed once per type and reused by every Animator.Play call.
	/// </summary>
	private static readonly int hashOpenAnime = Animator.StringToHash("open");
	private static readonly int hashCloseAnime = Animator.StringToHash("close");

	// Use this for initialization
	void Start()
	{
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// 開くアニメ実行.
	/// </summary>
	public void PlayOpen()
	{
		animator.Play(hashOpenAnime);
		buttonController.OnDuel();
	}
	
	/// <summary>
	/// 閉じるアニメ実行.
	/// </summary>
	public void PlayClose()
	{
		animator.Play(hashCloseAnime);
		buttonController.OnNormal();
	}
}
