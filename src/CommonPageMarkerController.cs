/*
 * Builds a row of page markers under this object and highlights one at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonPageMarkerController : MonoBehaviour {
	[SerializeField]
	private GameObject PageMakerPrefab;

	private List<CommonPageMarker> PageMakerList = new List<CommonPageMarker>();

	public void SetMaxPage(int page){
		// Each call appends markers to the existing ones, so calling twice doubles the row.
		for (int i = 0; i < page; i++) {
			GameObject obj = Instantiate (PageMakerPrefab);
			obj.transform.SetParent (transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			PageMakerList.Add (obj.GetComponent<CommonPageMarker> ());
		}
		if (page > 0) {
			PageMakerList [0].active = true;
		}
	}

	public void SetNowPage(int page){
		PageMakerList.ForEach (x => x.active = false);
		// Page is a zero-based index; out of range throws.
		PageMakerList [page].active = true;
	}
}
