/*
 * Shows or hides a pager marker's highlight object by its active state.
 */
using UnityEngine;

public class CardDeckMenuPagerMarker : MonoBehaviour
{
	[SerializeField] private GameObject activeObject;

	public void SetActive(bool isActive)
	{
		activeObject.SetActive(isActive);
	}
}
