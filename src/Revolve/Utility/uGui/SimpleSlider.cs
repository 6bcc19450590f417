/*
 * Shows Value as a fraction of MaxValue through the fill amount of an Image set to fill
 * horizontally from the left. Since Update is empty, the bar refreshes only when Value is set or
 * UpdateBar is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Revolve.Utility.uGui
{
	/// <summary>
	/// シンプルバー
	/// </summary>
	[ExecuteInEditMode]
	public class SimpleSlider : UnityEngine.MonoBehaviour
	{
		[SerializeField] Image fillImage = default(Image);
		[SerializeField] float currentValue = default(float);

		public float MaxValue = 100;
		bool isInitialize = false;

		public float Value {
			get{ return currentValue; }
			set {
				currentValue = value;
				UpdateBar ();
			}
		}
		
		void Update()
		{
		}
		
		public void UpdateBar()
		{
			if (!isInitialize) {
				fillImage.type = Image.Type.Filled;
				fillImage.fillMethod = Image.FillMethod.Horizontal;
				fillImage.fillOrigin = (int)Image.OriginHorizontal.Left;
			}

			if(MaxValue <= 0)
			{
				// Overwrites the field itself, so the division below never uses a zero or negative
				// maximum.
				MaxValue = 1;
			}

			var width = (Value / MaxValue);
			if (1.0f < width) {
				// As in SimpleBar, 2.5 wraps to 0.5.
				width = width % 1.0f;
			}
			//幅（0〜1）
			fillImage.fillAmount = width;
		}
	}
}
