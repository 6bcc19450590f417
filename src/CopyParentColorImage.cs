/*
 * Copies the parent's Image color onto this Image every frame while the component is enabled. Each
 * OnEnable builds a fresh update subscription that TakeUntilDisable ends. Frames in which the
 * parent has no Image are skipped.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CopyParentColorImage : MonoBehaviour
{
    private Image _parentImage;
    public Image ParentImage
    {
        get
        {
            // The parent is checked before the cache, so an unparented object yields null. A
            // cached parent Image is kept after reparenting for as long as that Image still
            // exists.
            if (transform.parent == null)
            {
                return null;
            }
            return (_parentImage) ? _parentImage : (_parentImage = transform.parent.GetComponent<Image>());
        }
    }

    private Image _image;
    public Image image
    {
        get
        {
            return (_image) ? _image : (_image = GetComponent<Image>());
        }
    }

    void OnEnable()
    {
        this.UpdateAsObservable()
            .Where(_ => ParentImage != null)
            .Select(_ => ParentImage.color )
            .TakeUntilDisable(this)
            .Subscribe(x => image.color = x );
    }
}
