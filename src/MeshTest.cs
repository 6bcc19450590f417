/*
 * Builds a flat regular polygon mesh with Points corners on the unit circle, with UVs, and puts it
 * in the MeshFilter. Start builds it once and then rebuilds it whenever UniRx sees Points change.
 */
using UnityEngine;
using System;
using UniRx;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MeshTest : MonoBehaviour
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
			// The 90-degree offset puts the first vertex at (sin 90, cos 90) = (1, 0).
			var angle = rotate * inx + 90.0f;
			float x = (float)System.Math.Sin(angle * System.Math.PI / 180);
			float y = (float)System.Math.Cos(angle * System.Math.PI / 180);
			points.Add (new Vector3 (x, y));
		}

		var triangles = new System.Collections.Generic.List<int>();
		// A fan from vertex 0 gives Points - 2 triangles: 4 points give (0,1,2) and (0,2,3), and
		// fewer than 3 give none.
		for (int inx = 0; inx < this.Points - 3 + 1; ++inx) {
			triangles.Add(0);
			triangles.Add(inx + 1);
			triangles.Add(inx + 2);
		}

		var uvs = new System.Collections.Generic.List<Vector2>();
		for (int inx = 0; inx < this.Points; ++inx) {
			var angle = rotate * inx + 90.0f;
			// Maps each coordinate from the -1..1 range to 0..1.
			float u = ((float)System.Math.Sin(angle * System.Math.PI / 180) + 1)/2.0f;
			float v = ((float)System.Math.Cos(angle * System.Math.PI / 180) + 1)/2.0f;
			uvs.Add (new Vector2 (u, v));
		}

		var mesh = new Mesh ();
		mesh.vertices = points.ToArray ();
		mesh.triangles = triangles.ToArray ();
		mesh.uv = uvs.ToArray ();
		var filter = this.GetComponent<MeshFilter> ();
		filter.sharedMesh = mesh;
	}
}
