/*
 * An empty component marked to also run in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Revolve.Utility.Layout
{
	[ExecuteInEditMode()]
	public class CommonLayoutFixing : UnityEngine.MonoBehaviour
	{

	}
}
