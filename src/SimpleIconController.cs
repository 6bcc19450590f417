/*
 * Icon cell that loads its sprite by item id, dims itself to half alpha when not active, and
 * reports its id through an optional click callback. Its select frame starts hidden and is
 * switched from outside.
 */
using Revolve.Utility;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シンプル Revolve > README.md 内アイコン 参照
/// </summary>
public class SimpleIconController : MonoBehaviour
{
	[SerializeField]
	private GameObject IconImageObject;
	private Image IconImage;

	[SerializeField]
	private GameObject SelectFrame;

	private string ItemId;

	private void Awake()
	{
		IconImage = IconImageObject.GetComponent<Image>();
		SelectFrame.SetActive(false);
	}

	/// <summary>
	/// アイコンの情報登録メソッド
	/// </summary>
	/// <param name="itemId"></param>
	public void SetIcon(string itemId, bool isActive = false, System.Action<string> OnClick = null)
	{
		ItemId = itemId;
		StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.LoadFlexible(itemId, s => IconImage.sprite = s));

		if (!isActive)
		{
			var alpha = gameObject.GetComponent<AlphaController>();
			alpha.SetAlpha(0.5f);			
		}

		var button = gameObject.GetComponent<Button>();
		// Without a callback, the Button component is disabled. Each call that passes a callback
		// adds another listener, so repeated SetIcon calls on one icon stack them.
		if (OnClick == null)
		{
			button.enabled = false;
		}
		else
		{
			button.onClick.AddListener(() => OnClick(ItemId));
		}
	}

	/// <summary>
	/// 選択枠のアクティブ処理
	/// </summary>
	/// <param name="f"></param>
	public void SetSelectFrame(bool f)
	{
		SelectFrame.SetActive(f);
	}

}
