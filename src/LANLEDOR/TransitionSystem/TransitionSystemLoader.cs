/*
 * Wraps Resources.Load; by default the name "Title" resolves to "TransitionSystem/Window/Title". A
 * missing asset yields null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LANLEDOR.TransitionSystem
{
	public class TransitionSystemLoader
	{
		/// <summary>
		/// リソースディレクトリから指定したアセットを取得する
		/// </summary>
		public static Type load<Type>( string name ) where Type : UnityEngine.Object
		{
			string path = "TransitionSystem/Window/" + name;
			return Resources.Load<Type>(path);
		}

		public static Type load<Type>( string name, string dir ) where Type : UnityEngine.Object
		{
			// No separator is inserted here, so dir must end with "/".
			string path = dir + name;
			return Resources.Load<Type>( path );
		}

	}
}
