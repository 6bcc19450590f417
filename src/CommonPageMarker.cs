/*
 * Page indicator dot whose active flag toggles a highlight object; the highlight is hidden in
 * Awake until active is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonPageMarker : MonoBehaviour {
    [SerializeField]
    private GameObject ActiveMarker;
    private bool isActive;

    private void Awake()
    {
        ActiveMarker.SetActive(false);
    }

    public bool active
    {
        get
        {
            return this.isActive;
        }
        set
        {
            this.isActive = value;
            this.ActiveMarker.SetActive(value);
        }
    }
}
