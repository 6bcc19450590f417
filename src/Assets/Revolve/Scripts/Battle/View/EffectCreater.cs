/*
 * Loads a prefab from Resources under the Battle/Effect/ folder by the given name and returns an
 * instantiated copy as a GameObject.
 */
using UnityEngine;

namespace Assets.Revolve.Scripts.Battle.View
{
	public static class EffectCreater
	{
		public static GameObject Create(string name)
		{
			var loadPrefeb = Resources.Load("Battle/Effect/" + name);
			return Object.Instantiate(loadPrefeb) as GameObject;
		}
	}
}
