/*
 * Debug helper: each press of Z spawns the prefab under StartPos and points its SPFX instance at
 * EndPos. The key check runs through an observable built on this component's Update, filtered to
 * frames where Z went down.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
public class SparkAttackDebug : MonoBehaviour {

  public GameObject PrefabGameObject;
  public Transform StartPos;
  public Transform EndPos;

	void Start () {

    IObservable<Unit> updateAsObservable = this.UpdateAsObservable()
                                                          .Where(_ => Input.GetKeyDown(KeyCode.Z));

    updateAsObservable.Subscribe(_ => {

      GameObject gameObject = Instantiate(PrefabGameObject);
      // SetParent with false keeps the local values, so position and scale are reset to make the
      // effect start exactly at StartPos.
      gameObject.transform.SetParent(StartPos, false);
      gameObject.transform.localPosition = Vector3.zero;
      gameObject.transform.localScale = Vector3.one;
      SPFX.SPFXInstance spfx = gameObject.GetComponent<SPFX.SPFXInstance>();
      spfx.TargetTransform = EndPos;

    });
	}

}
