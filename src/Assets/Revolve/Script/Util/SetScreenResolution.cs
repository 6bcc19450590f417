/*
 * On Awake, scales the screen resolution so its height becomes Resolution, keeping the aspect
 * ratio and applying FullScreen.
 */
using UnityEngine;


namespace Assets.Revolve.Script.Util
{
    public class SetScreenResolution : MonoBehaviour
    {
        public int Resolution = 1024;
        public bool FullScreen = true;
        
        void Awake()
        {
          float ratio = (float)Resolution/Screen.height;
          if (ratio > 1.0f)
          {
            // Clamped so a shorter screen is never enlarged.
            ratio = 1.0f;
          }
          int width = (int)(Screen.width * ratio);
          int height = (int)(Screen.height * ratio);
            Screen.SetResolution(width, height, FullScreen);
        }
      }
    }
