/*
 * Each frame, this stretches and rotates this object's mesh so that it spans from PosStart to
 * PosEnd. The mesh is shown only while IsUse is true. Other code sets the two endpoints; the
 * per-frame subscription only reads them. Changes to IsUse switch both the MeshRenderer and the
 * AttackMesh on or off.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using Assets.Revolve.Scripts.Battle.View;

namespace Assets
{
    [RequireComponent(typeof(MeshRenderer))]
	public class AttackCursor : global::Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<AttackCursor>
	{
	    public ReactiveProperty<bool> IsUse = new BoolReactiveProperty();
	    public Vector3 PosStart;
	    public Vector3 PosEnd;

	    private AttackMesh _attackMesh;

	    public AttackMesh attackMesh
	    {
	        get { return _attackMesh ? _attackMesh : _attackMesh = GetComponent<AttackMesh>(); }
	    }


        protected override void OnStart()
        {

            var renderer = this.GetComponent<MeshRenderer>();

            this.IsUse
                .TakeUntilDisable(this.gameObject)
                .Subscribe(x =>
                {
                    renderer.enabled = x;
                    attackMesh.enabled = x;
                });

            this.UpdateAsObservable()
                .TakeUntilDisable(this.gameObject)
	            .Subscribe(_ =>
	            {

	                var pos = Vector3.Lerp(PosStart, PosEnd, 0.5f);
                    this.transform.position = pos;

	                var diff = PosStart - PosEnd;
	                var scale = this.transform.localScale;
                    // The strip built by AttackMesh runs from y -0.5 to 0.5, so a y scale equal to
                    // the distance makes it reach exactly from one endpoint to the other around
                    // the midpoint set above.
                    scale.y = diff.magnitude;
                    this.transform.localScale = scale;

	                // Atan2(dx, dz) is the yaw of the start-to-end line about the y axis. The 90°
	                // turn about x first lays the mesh's length axis (local y) flat along z, and
	                // the yaw, offset by 180°, then aims it along the line.
	                var radX = Mathf.Atan2(PosEnd.x - PosStart.x, PosEnd.z - PosStart.z);
	                this.transform.rotation = Quaternion.AngleAxis(radX*Mathf.Rad2Deg - 180, Vector3.up) * Quaternion.AngleAxis(90, new Vector3(1, 0, 0));
                });
        }
	}
}
