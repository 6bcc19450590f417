/*
 * Holds a tap flag. Both the setter and Start pass the current value to ChangeColor, so every
 * change is applied at once.
 */
using UnityEngine;

public class TapObjectColor : MonoBehaviour
{

    bool _isTap;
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
        ChangeColor(isTap);
    }
    void ChangeColor(bool active)
    {

    }
}
