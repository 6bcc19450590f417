/*
 * Spins the object in fixed steps about its local z axis: every MaxTimer seconds it turns by
 * MovingAngle degrees, or every frame when MaxTimer is zero or less.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System;

public class LoadingRotate : MonoBehaviour
{
    [SerializeField]
    private float MovingAngle = -30;
    [SerializeField]
    private float MaxTimer = 0.1f;


    // Use this for initialization
    void Start ()
    {
        var timer = 0f;

        this.UpdateAsObservable()
           .Where(_ =>
           {
               if (MaxTimer > 0f)
               {
                   timer += Time.deltaTime;
                   // Subtracting instead of resetting keeps the leftover time, for example 0.13 s
                   // with a 0.1 s step fires and keeps 0.03 s. At most one step fires per frame.
                   if (timer >= MaxTimer)
                   {
                       timer -= MaxTimer;
                       return true;
                   }
                   return false;
               }
               return true;
           })
           .Subscribe(_ =>
           {
               transform.Rotate(new Vector3(0, 0, 1), MovingAngle);
           });
    }
}
