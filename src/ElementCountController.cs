/*
 * Displays six per-element counts in serialized UI Text fields, showing any count above MaxCount
 * as MaxCount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementCountController : MonoBehaviour
{
	/// <summary>
	/// Largest number shown for any element. Counts at or below it are displayed as given.
	/// </summary>
	public const int MaxCount = 99;
	[SerializeField] private Text elementFireText; 	// 属性：炎　属性数テキスト
	[SerializeField] private Text elementWaterText;	// 属性：水　属性数テキスト
	[SerializeField] private Text elementWindText;	// 属性：風　属性数テキスト
	[SerializeField] private Text elementEarthText;	// 属性：土　属性数テキスト
	[SerializeField] private Text elementDarkText;	// 属性：闇　属性数テキスト
	[SerializeField] private Text elementLightText;	// 属性：光　属性数テキスト

	/// <summary>
	/// 属性数を設定する
	/// </summary>
	public void SetElementCount(int fireCount, int waterCount, int windCount, int earthCount, int darkCount, int lightCount)
	{
		// The cap only affects display. For example, a count of 150 shows "99" and 42 shows "42".
		// Values below zero are not raised, so -3 shows "-3". The other five lines apply the same
		// rule to their own element.
		this.elementFireText.text = fireCount <= MaxCount ? fireCount.ToString() : MaxCount.ToString();
		this.elementWaterText.text = waterCount <= MaxCount ? waterCount.ToString() : MaxCount.ToString();
		this.elementWindText.text = windCount <= MaxCount ? windCount.ToString() : MaxCount.ToString();
		this.elementEarthText.text = earthCount <= MaxCount ? earthCount.ToString() : MaxCount.ToString();
		this.elementDarkText.text = darkCount <= MaxCount ? darkCount.ToString() : MaxCount.ToString();
		this.elementLightText.text = lightCount <= MaxCount ? lightCount.ToString() : MaxCount.ToString();
	}
}
