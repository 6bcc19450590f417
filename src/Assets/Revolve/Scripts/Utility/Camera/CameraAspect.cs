/*
 * Each frame letterboxes or pillarboxes the camera viewport so the rendered area keeps the Aspect
 * width-to-height ratio, centred on screen.
 */
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Camera
{
  public class CameraAspect : MonoBehaviour
  {
    public Vector2 Aspect = new Vector2(9, 16);

    UnityEngine.Camera _camera;

    public UnityEngine.Camera Camera
    {
      get {
          // Caches the component on first access; Unity's bool conversion treats a destroyed
          // camera as missing.
          return _camera ? _camera : _camera = GetComponent<UnityEngine.Camera>();
      }
    }

    void Start()
    {
    }

    void UpdateScreenRate()
    {
      var scrRatio = Aspect.y / Aspect.x;
      var myRatio = (float)Screen.height / Screen.width;
      if (scrRatio > myRatio)
      {
        // For a 9:16 target on a 3:4 screen, 1.33 / 1.78 gives a width of 0.75 and an x offset of
        // 0.125.
        var camwidth = myRatio / scrRatio;
        Camera.rect = new Rect( (1.0f - camwidth) * 0.5f , 0.0f, camwidth,1.0f);
      }
      else
      {
        var camheight = scrRatio / myRatio ;
        Camera.rect = new Rect(0.0f, (1.0f - camheight) * 0.5f,1.0f,camheight);
      }
    }

    void Update()
    {
      if (Camera == null)
      {
        return;
      }
      UpdateScreenRate();
      Camera.ResetAspect();
    }
  }
}
