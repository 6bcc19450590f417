/*
 * Publishes frames per second as a read-only reactive property, built once in the static
 * constructor from the last five frame times.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Revolve.Utility.Debug
{
  public static class FpsCounter
  {
    const int BufferSize = 5;

    public static IReadOnlyReactiveProperty<float> Current { get; private set; }

    static FpsCounter()
    {
      // Until five frames have passed, Value stays at the default of 0.
      Current = Observable.EveryUpdate()                //Updateのたびに
        .Select(_ => Time.deltaTime)                    //経過時間を取得
        .Buffer(BufferSize,1)                           //最初の5回分溜まるまで待つ ↓以降1回分ずらしで返す
        .Select(x => 1f / x.Average())                  //平均して逆数にして返す
        .ToReadOnlyReactiveProperty();
    }
  }
}
