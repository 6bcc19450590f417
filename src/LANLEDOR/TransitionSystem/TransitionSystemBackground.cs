using UnityEngine;
using UnityEngine.EventSystems;
using LANLEDOR.TransitionSystem;

namespace LANLEDOR.TransitionSystem
{
	/// <summary>
	/// 画面遷移システム用起点オブジェクト
	/// </summary>
	/// <description>
	/// ウィンドウプレハブにスタックする背景
	/// </description>
	public class TransitionSystemBackground : MonoBehaviour, IPointerDownHandler
	{
		/// <summary>
		/// アタッチする対象のシステム名
		/// </summary>
		[SerializeField] string target;
		
		/// <summary>
		/// ウィンドウ戻る処理
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			// The target name must match a registered instance, since getInstance returns null for
			// an unknown name.
			if( !string.IsNullOrEmpty(target) ){
				TransitionSystem.getInstance(target).back();
			}
		}
	}
}
