/*
 * Each frame sets the attached camera's orthographic size from a target pixel height and a
 * pixels-per-unit value.
 */
using UnityEngine;

namespace Assets.Revolve.Script.Util
{
  [RequireComponent(typeof(UnityEngine.Camera))]
  public class SetAspect :MonoBehaviour 
  {

    private UnityEngine.Camera _camera;

    [SerializeField]
    private float _height = 1136;

    [SerializeField]
    private float _pixelPerUnit = 100;

    void Update()
    {
      _camera = GetComponent<UnityEngine.Camera>();
      // With the defaults this gives 1136 / 2 / 100 = 5.68.
      _camera.orthographicSize = _height / 2 / _pixelPerUnit;
    }
  }
}
