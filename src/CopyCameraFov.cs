/*
 * Keeps this camera's field of view equal to that of a serialized base camera, reading it every
 * frame and writing only when the value changes.
 */
using System;
using UnityEngine;

using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(Camera))]
public class CopyCameraFov : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the Inspector before Start, since every frame reads its field of view.
    /// </summary>
    [SerializeField]
    private Camera _baseCamera;


    private Camera _target;
    public Camera target
    {
        get
        {
            return (_target) ? _target : (_target = GetComponent<Camera>());
        }
    }

    // Use this for initialization
    void Start()
    {
        this.UpdateAsObservable()
            .Select(_ => this._baseCamera.fieldOfView)
            .DistinctUntilChanged()
            .Subscribe(x => target.fieldOfView = x);
    }
}
