/*
 * Fills a notice detail dialog from an information model, or reuses it for a pack description with
 * the header hidden. SetInformationModel writes the title, category sprite and name, updated date
 * and description. It also inserts a banner area when the notice has an image path. On its first
 * frame, Update compares the content height with the viewport height and disables vertical
 * scrolling when everything fits, then never checks again.
 */
using Revolve.Config;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせの詳細ダイアログ
/// </summary>
public class InformationDialog : Dialog {

    [SerializeField]
    Text titleText;

    [SerializeField]
    Text descriptionText;

    [SerializeField]
    Image categoryImage;

    [SerializeField]
    Text categoryText;

    [SerializeField]
    Text updatedDateText;

    // バナー表示エリアプレハブ
    [SerializeField]
    private GameObject bannerAreaPrefab;

    // Content
    [SerializeField]
    private RectTransform contentsRtf;

    // Newアイコン
    [SerializeField]
    private GameObject newIcon;

    // スクロールエリア
    [SerializeField]
    private ScrollRect scrollArea;

    /// <summary>
    /// カテゴリごとのアイコン画像
    /// </summary>
    [SerializeField]
    private Sprite[] categorySpriteList;

    [SerializeField]
    private GameObject headerObject;

    private MasterInformationModel infoModel;

    private bool isInit = false;

    /// <summary>
    /// モデルから各情報をセットする
    /// </summary>
    /// <param name="infoModel"></param>
    public void SetInformationModel(MasterInformationModel infoModel, bool isNew = false)
	{
		this.infoModel = infoModel;

		titleText.text = infoModel.ModelData.Title;

		// Categories start at 1: category 1 uses element 0, so the array must hold one sprite per
		// category in that order.
		categoryImage.sprite = categorySpriteList[infoModel.ModelData.Category - 1];

		categoryText.text = Revolve.Config.Config.GetInfoCategoryName(infoModel.ModelData.Category);

		updatedDateText.text = TimeConverter.GetDateToStringDefault(infoModel.UpdatedAtDateTime);

        // The banner is placed first among the content's children, so it appears above the
        // description.
        if (!string.IsNullOrEmpty(infoModel.ModelData.ImagePath))
		{
            GameObject prefab = Instantiate(bannerAreaPrefab);
            prefab.transform.SetParent(contentsRtf);
            prefab.transform.localPosition = Vector3.zero;
            prefab.transform.localScale = Vector3.one;
            prefab.transform.SetSiblingIndex(0);
        }

		descriptionText.text = infoModel.ModelData.Description;

        // The new icon is only hidden here; when isNew is true, its state is left as set in the
        // prefab.
        if(!isNew)
        {
            newIcon.SetActive(false);
        }
	}

	public void Update()
    {
        if (isInit)
        {
            return;
        }

        // Scrollエリアのサイズ
        RectTransform scrollSize = scrollArea.gameObject.transform as RectTransform;
        float scrollAreaSize = scrollSize.sizeDelta.y;
        // scrollサイズ
        float contextAreaSize =  scrollArea.content.sizeDelta.y;

        // 比較　敢えてこうしています
        if (contextAreaSize <= scrollAreaSize)
        {
            // Hiding the scrollbar and turning off vertical scrolling stops short content from
            // being dragged; for example, content 300 high in a 500 high area never scrolls.
            scrollArea.verticalScrollbar.gameObject.SetActive(false);
            scrollArea.vertical = false;
        }
        isInit = true;
    }

    public void SetPackInformatio(MasterPackModel pack)
    {
        this.titleText.text = pack.ModelData.Name;

        headerObject.SetActive(false);
        descriptionText.text = pack.ModelData.Description;

        this.newIcon.SetActive(false);
    }
}
