/*
 * Tints the listed images and texts gray while this component is enabled and back to white when it
 * is disabled, so enabling the component toggles the grayed-out look.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GrayOutImage : MonoBehaviour
{
    [SerializeField]
    private List<Image> grayOutImageList = null;
    [SerializeField]
    private List<Text> GrayOutTextList = null;

	void Start ()
    {
	
	}
	
    // グレーに色変更
    private void OnEnable()
    {
        this.grayOutImageList.ForEach(i => i.color = Color.gray);
        this.GrayOutTextList.ForEach(i => i.color = Color.gray);
    }
    // デフォルトに色変更
    private void OnDisable()
    {
        this.grayOutImageList.ForEach(i => i.color = Color.white);
        this.GrayOutTextList.ForEach(i => i.color = Color.white);
    }
}
