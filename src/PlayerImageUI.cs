/*
 * Once setup completes, puts the player's picture on the RawImage and then removes this component.
 */
using Assets.Revolve.Scripts.Battle;
using Assets.Revolve.Scripts.Battle.View;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class PlayerImageUI : MonoBehaviour
{
    private RawImage _rawImage;
    public RawImage rawImage
    {
        get
        {
            return this._rawImage ? this._rawImage : (this._rawImage = this.GetComponent<RawImage>());
        }
    }

    [SerializeField]
    private string player;

    void Start ()
    {
        UIController.Instance.SetupCompleteAsObservable.Take(1).TakeUntilDestroy(this.gameObject).Subscribe(_ =>
        {
            // The pool key is the player's controller type followed by "/1", and only the sprite's
            // texture is used.
            rawImage.texture = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/1",GameEngine.Instance.GetControllerType(player))).texture;
            // Removes only this component, and the image that was set stays.
            Destroy(this);
        });
    }

}
