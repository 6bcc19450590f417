/*
 * Limits clicks on a Button to a circle of the given radius around the object's position, and
 * draws that circle in the editor when the object is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleButton : Button, ICanvasRaycastFilter
{
	[SerializeField]
	float radius = 50;

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		// A point lies inside only when its distance from transform.position is strictly less than
		// radius. For example, with radius 50 a point 50 units away is rejected.
		return Vector2.Distance(sp, transform.position) < radius;
	}

	void OnDrawGizmosSelected()
	{
		
		Gizmos.color = Color.yellow;
		
		Gizmos.DrawSphere(transform.position, radius);
	}
}
