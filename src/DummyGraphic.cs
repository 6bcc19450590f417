/*
 * Acts as a Graphic that renders nothing: it clears whatever mesh the base class builds.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyGraphic : Graphic
{
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		base.OnPopulateMesh(vh);
		vh.Clear();
	}
}
