/*
 * Shows the tap state by swapping the Image's material between ActiveMaterial and
 * InactiveMaterial.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapUIObjectColor : MonoBehaviour
{
    bool _isTap;
    [SerializeField]
    Image _image;
    [SerializeField]
    Material ActiveMaterial;
    [SerializeField]
    Material InactiveMaterial;

    public bool isTap
    {
        set
        {
            _isTap = value;
            ChangeColor(_isTap);
        }
        get
        {
            return _isTap;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Applies the initial flag, which is false unless it was set before Start, so the image
        // starts with the matching material.
        ChangeColor(isTap);
    }

    void ChangeColor(bool active)
    {
        _image.material = (active ? ActiveMaterial : InactiveMaterial);
    }
}
