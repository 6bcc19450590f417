/*
 * Instantiates the banner prefab under bannerArea, then resets its local position to zero and its
 * scale to one.
 */
using Revolve.Models;
using UnityEngine;

public class InfoBanner : MonoBehaviour
{
    [SerializeField]
    private Transform bannerArea;

    [SerializeField]
    private GameObject bannerPrefab;

    public void SetBanner(string path)
    {
        var banner = GameObject.Instantiate(bannerPrefab);
        
        banner.transform.SetParent(bannerArea);
        banner.transform.localPosition = Vector3.zero;
        banner.transform.localScale = Vector3.one;
    }
}
