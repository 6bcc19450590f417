/*
 * Builds a flat regular polygon of Points corners on the unit circle in the MeshFilter, without
 * UVs, and rebuilds it whenever UniRx sees Points change.
 */
using UnityEngine;
using System;
using UniRx;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ShowMesh : MonoBehaviour
{
	[SerializeField] int Points = 3;
	
	// Use this for initialization
	void Start ()
	{
		CreateMesh ();
		this.ObserveEveryValueChanged(_ => Points).Subscribe(_ => CreateMesh ());
	}
	
	void CreateMesh()
	{
		float rotate = 360.0f/this.Points;
		var points = new System.Collections.Generic.List<Vector3>();
		for (int inx = 0; inx < this.Points; ++inx) {
			// Angles start at 0, so the first vertex is at the top. 3 points give (0, 1), (0.87,
			// -0.5) and (-0.87, -0.5), which form one triangle.
			var angle = rotate * inx;
			float x = (float)System.Math.Sin(angle * System.Math.PI / 180);
			float y = (float)System.Math.Cos(angle * System.Math.PI / 180);
			points.Add (new Vector3 (x, y));
		}
		
		var triangles = new System.Collections.Generic.List<int>();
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
	}
}
