/*
 * List helpers: one projects every element, in order, into a new List; the other returns one
 * element at a random index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Revolve.Scripts.Utility.Collections
{
  static class ListExtensions
  {
    /// <summary>
    /// 対象のリストに対して指定した処理を行い別リストを返す
    /// </summary>
    public static List<T> Map<R,T>(this IEnumerable<R> list, Func<R, T> act)
    {
      var ret = new List<T>();
      foreach(var var in list)
      {
        ret.Add(act(var));
      }
      return ret;
    }
    
    /// <summary>
    /// 対象のリストからランダムに1要素を返す
    /// </summary>
    public static T Random<T>(this IList<T> list)
    {
      var rand = new System.Random();
      // An empty list throws here, because Next(0) returns 0 and index 0 is out of range.
      return list[rand.Next(list.Count())];
    }
  }
}
