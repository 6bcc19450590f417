/*
 * On start, sets the main camera to (568, 320, -1000), using half the screen width or height when
 * below 1136 or 640.
 */
namespace LANLEDOR.TransitionSystem
{
	using UnityEngine;

	public class MainCamera : MonoBehaviour
	{
		private void Start()
		{
			Vector3 center = new Vector3( 568.0f, 320.0f, -1000.0f );
			if ( Screen.width < 1136 ) {
				center.x = Screen.width / 2;
			}
			if ( Screen.height < 640 ) {
				center.y = Screen.height / 2;
			}
			Camera.main.transform.position = center;
		}
	}
}
