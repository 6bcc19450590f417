/*
 * A Button whose clicks count only where a physics ray from the main camera hits this object's own
 * transform. The first hit test builds a regular polygon mesh of Points corners and sets it on the
 * MeshFilter.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TriangleButton : Button, ICanvasRaycastFilter
{
    [SerializeField] float radius = 50.0f;

	[SerializeField] private int Points = 3;
	
	private Mesh nowMesh;
	
	public bool IsRaycastLocationValid( Vector2 sp, Camera eventCamera )
	{
		if( nowMesh == null )
			nowMesh = CreateMesh();
		
		// The ray comes from Camera.main, not from the eventCamera passed in, and it can only hit
		// this object through a Collider on it.
		var ray = Camera.main.ScreenPointToRay( sp );
		RaycastHit hit;
		if( Physics.Raycast( ray, out hit ) )
		{
			var tr = hit.transform;
			if( tr == this.transform )
				return true;
		}
		
		return false;
	}
	
	private Mesh CreateMesh()
	{
		float rotate = 360.0f/this.Points;
		var points = new System.Collections.Generic.List<Vector3>();
		for (int inx = 0; inx < this.Points; ++inx) {
			var angle = rotate * inx;
			float x = (float)System.Math.Sin(angle * System.Math.PI / 180);
			float y = (float)System.Math.Cos(angle * System.Math.PI / 180);
			points.Add (new Vector3 (x, y));
		}
		
		var triangles = new System.Collections.Generic.List<int>();
		// Fan triangulation from vertex 0: 3 points give the single triangle (0, 1, 2).
		for (int inx = 0; inx < this.Points - 3 + 1; ++inx) {
			triangles.Add(0);
			triangles.Add(inx + 1);
			triangles.Add(inx + 2);
		}
		
		var mesh = new Mesh ();
		mesh.vertices = points.ToArray ();
		mesh.triangles = triangles.ToArray ();
		var filter = this.GetComponent<MeshFilter> ();
		filter.sharedMesh = mesh;
		return mesh;
	}
}
