/*
 * A row in a debug card list. Setup stores the card, shows its name and thumbnail, and places the
 * row at a given sibling index. While the row is not being dragged, it eases each frame toward a
 * vertical slot derived from that index. When a drag ends, it asks the parent DebugCardManager to
 * apply the list.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Utility.Transform;
using Core.Data.Value;
using Revolve.Utility.MonoBehaviour;
using Revolve.ModelData;

public class DebugCardContent : MonoBehaviour
{
    [SerializeField]
    Image _image;
    [SerializeField]
    Text _text;

    RectTransform _rectTransform;
    public RectTransform rectTransform {
        get {
            // The RectTransform is fetched on first use and cached. Unity's object truthiness also
            // triggers a fresh fetch if the cached component was destroyed.
            return _rectTransform
                    ? _rectTransform
                            : _rectTransform = GetComponent<RectTransform>();
        }
    }

    public bool IsDrag;

    public Core.Data.Object Card { get; private set; }

    public Camera camera;


    DebugCardManager _debugCardManager;

    public DebugCardManager debugCardManager
    {
        get
        {
            return _debugCardManager
                    ? _debugCardManager
                            : _debugCardManager = GetComponentInParent<DebugCardManager>();
        }
    }


    void Start ()
    {
        
    }
	
    public void Setup(Core.Data.Object card, int index, Camera cam)
    {
        Card = card;
        _text.text = card.GetValue("Name").ValueToString();
        Core.Data.Value.Object imageValue = card.GetValue("Image");
        string imageName = string.Format("ThumbSmall/{0}", imageValue);
        _image.sprite = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(imageName);
        camera = cam;
        // The sibling index sets both the draw order and the slot that the per-frame layout in
        // OnEnable moves the row to.
        this.transform.SetSiblingIndex(index);
    }

    void OnEnable()
    {

        this.UpdateAsObservable()
            .Where(_ => !IsDrag)
            .TakeUntilDisable(this.gameObject)
            .Subscribe(_ =>
            {
                Vector2 pos = rectTransform.anchoredPosition;
                // Each slot is 70 units tall going down. For example, sibling index 3 gives y =
                // -210.
                pos.y = -70 * this.transform.GetSiblingIndex();
                rectTransform.LeapAnchoredPosition(pos, 0.3f);
            })
            .AddTo(this);
    }


    public void OnDragEnd()
    {
        debugCardManager.ApplayLibrary();
    }
}
