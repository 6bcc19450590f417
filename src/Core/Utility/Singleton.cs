/*
 * Provides one lazily created shared instance per type, and on top of it an app-wide registry that
 * maps string keys to objects. Instance creates the object on first access and Destroy drops it,
 * so the next access builds a fresh one. GlobalInstance.Instance yields the single registry.
 */
using System;
namespace Core.Utility
{
    /// <summary>
    /// シングルトン専用クラス
    /// </summary>
    public class Singleton<T>
        where T : class, new()
    {
        // インスタンス.
        private static T instance;

        // インスタンスが存在するかどうか.
        public static bool Exist
        {
            // Reads the field directly, so unlike Instance it never creates the object.
            get { return (instance != null); }
        }

        // インスタンスの取得プロパティ.
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }

                return instance;
            }
        }

        public static void Destroy()
        {
            instance = null;
        }
    }

    /// <summary>
    /// アプリ中で使用するインスタンスを(型変換したかどちらか)取得するクラス
    /// </summary>
    public class GlobalInstance : Singleton<GlobalInstance>
    {
        System.Collections.Generic.Dictionary<string, System.Object> instances = new System.Collections.Generic.Dictionary<string, System.Object>();

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="instance">インスタンス</param>
        public void Set(string key, System.Object instance)
        {
            // Dictionary.Add throws when the key is already registered, so Remove the key first to
            // replace an entry.
            instances.Add(key, instance);
        }

        /// <summary>
        /// 取得
        /// </summary>
        /// <typeparam name="T">型変換するクラス</typeparam>
        public T Get<T>(string key)
            where T : class
        {
            T source = null;
            if (instances.ContainsKey(key))
            {
                // The as cast yields null when the stored object is not a T, so a missing key and
                // a type mismatch both return null.
                source = instances[key] as T;
            }

            return source;
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void Remove(string key)
        {
            instances.Remove(key);
        }

        /// <summary>
        /// リストの中身を空にします
        /// </summary>
        public void Clear()
        {
            instances.Clear();
        }
    }
}
