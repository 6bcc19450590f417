/*
 * Loads the scene named Battle when its button handler is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Revolve.MultiButtle
{
	public class ButtleButton : MonoBehaviour
	{
		
		void Start()
		{
		}

		
		void Update()
		{
		}

		public void OnButtleButton ()
		{
			Application.LoadLevel("Battle");
		}
	}
}
