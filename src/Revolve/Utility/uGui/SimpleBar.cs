/*
 * Shows Value as a fraction of MaxValue by setting the mask width to that fraction of
 * fillImageWidth. It refreshes on every Value set and every Update, in edit mode too.
 */
using UnityEngine;


namespace Revolve.Utility.uGui
{
	/// <summary>
	/// シンプルバー
	/// </summary>
	[ExecuteInEditMode]
	public class SimpleBar : UnityEngine.MonoBehaviour
	{
		[SerializeField] RectTransform mask;
		[SerializeField] float currentValue = default(float);
		[SerializeField] float fillImageWidth = default(float);
		
		public float MaxValue = 100;
		
		public float Value {
			get{ return currentValue; }
			set {
				currentValue = value;
				UpdateBar ();
			}
		}
		
		void Update()
		{
			UpdateBar();
		}

		public void UpdateBar()
		{
			if (mask == null)
				return;
			
			var width = (Value / MaxValue);
			if (1.0f < width) {
				// Values past the maximum wrap around: 250 of 100 gives 2.5 and so a half bar,
				// while exactly 100 stays full.
				width = width % 1.0f;
			}
			mask.sizeDelta = new Vector2 (fillImageWidth * width, mask.rect.height);
			mask.anchoredPosition = Vector2.zero;
		}
	}
}
