/*
 * Loads an item sprite by id in a coroutine and assigns it to the serialized Image whenever the
 * load callback delivers it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム画像
/// </summary>
public class ItemImageIcon : MonoBehaviour
{
	[SerializeField]
	private Image itemImage;

	public Image ItemImage { get { return this.itemImage; } }

	/// <summary>
	/// アイテム画像の設定
	/// </summary>
	public void SetItem(string itemId, string itemType = "")
	{
        // A null or empty id starts no load and leaves the current sprite in place.
        if (string.IsNullOrEmpty(itemId))
        {
            return;
        }
        // 画像取得。ロード完了次第反映。
        StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.LoadFlexible(itemId, (Sprite s) =>
		{
			this.itemImage.sprite = s;
		}));
	}
}
