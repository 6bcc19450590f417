/*
 * Fills a window header's title and optional left, right and sort buttons. The header's Animation
 * replays each time it is set and, once set, whenever it is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;

public class WindowHeaderManager : MonoBehaviour
{
	[SerializeField] private Text TitleText;
	[SerializeField] private Text LeftButtonText;
	[SerializeField] private Text RightButtonText;
	[SerializeField] private GameObject TitleObject;
	[SerializeField] private GameObject LeftButtonObject;
	[SerializeField] private GameObject RightButtonObject;
	[SerializeField] private Button LeftButton;
	[SerializeField] private Button RightButton;
	[SerializeField] private GameObject SortButtonObject;
        [SerializeField] private Button SortButton;
	private bool IsInit;
	void OnEnable()
	{
		// Before the first SetHeaderText call, enabling does not play the animation.
		if (IsInit == false){return;}
		GetComponent<Animation>().Play();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetHeaderText(string title,UnityEngine.Events.UnityAction leftFunc)
	{
		// The left button text defaults to the back label.
		SetHeaderText(title,"戻る",leftFunc);
	}
	public void SetHeaderText(string title,string left = "" ,UnityEngine.Events.UnityAction leftFunc = null,string right = "",UnityEngine.Events.UnityAction rightFunc = null)
	{
		GetComponent<Animation>().Play();
		IsInit = true;
		TitleText.text = title;

		// An empty label hides the button. Listeners are added, not replaced, so repeated calls
		// stack handlers.
		if (left != string.Empty)
		{
			LeftButtonText.text = left;
				LeftButton.onClick.AddListener(leftFunc);
		}else
		{
			LeftButtonObject.SetActive(false);
		}

		if (right != string.Empty)
		{
			RightButtonText.text = right;
			RightButton.onClick.AddListener(rightFunc);
		}else
		{
			RightButtonObject.SetActive (false);
		}
	}

	public void SetHeaderText_Sort(string title, string left = "", UnityEngine.Events.UnityAction leftFunc = null, UnityEngine.Events.UnityAction rightFunc = null){
		GetComponent<Animation>().Play();
		IsInit = true;
		TitleText.text = title;

		if (left != string.Empty)
		{
			LeftButtonText.text = left;
				LeftButton.onClick.AddListener(leftFunc);
		}else
		{
			LeftButtonObject.SetActive(false);
		}

		// The sort variant always hides the right button and gives rightFunc to the sort button.
		RightButtonObject.SetActive(false);
		SortButtonObject.SetActive(true);
		this.SortButton.onClick.AddListener(rightFunc);
	}

}
