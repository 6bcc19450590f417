/*
 * Every 100 ms writes the shared FPS value into the required Text component, and stops when the
 * game object is destroyed.
 */
using System;
using UniRx;
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace Revolve.Utility.Debug
{
  [RequireComponent(typeof(Text))]
  public class ShowFps : UnityEngine.MonoBehaviour
  {
    /// <summary>
    /// 更新間隔 単位はms
    /// </summary>
    private int timer = 100;

	  void Start ()
	  {
	    var text = GetComponent<Text>();
      // The first tick comes after one interval; the value already averaged by FpsCounter is read
      // as it is.
      Observable.Timer(TimeSpan.FromMilliseconds(timer), TimeSpan.FromMilliseconds(timer))
                .Select(_ => FpsCounter.Current.Value)
                .TakeUntilDestroy(gameObject)
                .Subscribe(fps =>
                {
                  text.text = string.Format("FPS:{0}",fps);
                });
	  }
  }
}
