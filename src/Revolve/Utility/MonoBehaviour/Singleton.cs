/*
 * Creates a single shared T lazily through its parameterless constructor on the first Instance
 * read. Each closed type such as Singleton<A> keeps its own static field.
 */
using Revolve.Utility.MonoBehaviour;


namespace Revolve.Utility.MonoBehaviour
{
    ///<summary>
    /// ジェネリッククラスを利用したシングルトン実装サンプル.
    ///</summary>
    public class Singleton<T> where T : class, new()
    {
        ///<summary>
        /// インスタンスを取得する.
        ///</summary>
        ///<returns>インスタンス</returns>
        public static T Instance
        {
            get { return Singleton<T>._instance ?? (Singleton<T>._instance = new T()); }
        }

        //クラス変数
        private static T _instance = null;
    }
}
