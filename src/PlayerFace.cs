/*
 * Sets the Image sprite at Start from the controller type that the GameEngine singleton reports
 * for PlayerType. PlayerOne and PlayerTwo each get their own sprite, and any other type leaves the
 * sprite unchanged.
 */
using UnityEngine;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class PlayerFace : MonoBehaviour
{
    public string PlayerType;
    public Sprite PlayerOneImage;
    public Sprite PlayerTowImage;

	private void Start ()
    {
        var image = GetComponent<UnityEngine.UI.Image>();

        var type = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(PlayerType);

        switch (type)
        {
            case GameEngine.ControllerType.PlayerOne:
                image.sprite = PlayerOneImage;
                break;
            case GameEngine.ControllerType.PlayerTwo:
                image.sprite = PlayerTowImage;
                break;
            default:
                break;
        }
    }
}
