/*
 * Marks a camera pose that CameraPosition reads; assigning LookAtObject turns that pose's aim into
 * look-at mode.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraPositionObject : MonoBehaviour
{
    [SerializeField] private Transform LookAtObject;

    private Camera _camera;

    public Transform Lookat { get { return LookAtObject; } } 
    public bool IsLockAtObject { get { return Lookat != null; } } 

    public Camera MainCamera
    {
        get { return _camera ? _camera : _camera = GetComponent<Camera>(); }
    }
}
