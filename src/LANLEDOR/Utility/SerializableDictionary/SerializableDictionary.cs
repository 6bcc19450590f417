using System;
using System.Collections.Generic;

/// <summary>
/// Serializableするためのラッパ
/// </summary>
namespace LANLEDOR.Utility.SerializableDictionary
{
    /// <summary>
    /// <typeparam name="TKey">キーの型</typeparam>
    /// <typeparam name="TValue">値の型</typeparam>
    /// </summary>
    [Serializable]
    public abstract class KeyAndValue<TKey, TValue>
    {
        /// <summary>
        /// キー
        /// </summary>
        public TKey Key;
        /// <summary>
        /// 値
        /// </summary>
        public TValue Value;

        /// <summary>
        /// キーと値の　コンストラクタ
        /// <param name="key">キー</param>
        /// <param name="val">値</param>
        /// </summary>
        public KeyAndValue(TKey key, TValue val)
        {
            this.Key = key;
            this.Value = val;
        }

        /// <summary>
        /// キーと値のペアでコンストラクタ
        /// <param name="pair">キーと値</param>
        /// </summary>
        public KeyAndValue(KeyAndValue<TKey, TValue> pair)
        {
            // Shallow copy: the fields are assigned, not cloned.
            this.Key = pair.Key;
            this.Value = pair.Value;
        }
    }

    /// <summary>
    /// Dictionaryの実装本体
    /// <typeparam name="TKey">キー</typeparam>
    /// <typeparam name="TValue">型</typeparam>
    /// <typeparam name="Type">KeyAndValueから派生する型</typeparam>
    /// </summary>
    [Serializable]
    public abstract class TableBase<TKey, TValue, Type> where Type : KeyAndValue<TKey, TValue>
    {
        /// <summary>
        /// テーブル
        /// </summary>
        [UnityEngine.SerializeField]
        private List<Type> list;

        /// <summary>
        /// 変換後のテーブル
        /// </summary>
        private Dictionary<TKey, TValue> table;

        /// <summary>
        /// ハッシュテーブルを取得する
        /// </summary>
        /// <returns></returns>
        public Dictionary<TKey, TValue> GetTable()
        {
            // The dictionary is built on the first call and cached, so later changes to the
            // serialized list are not reflected.
            if (null == this.table)
            {
                this.table = ConvertListToDictionary(this.list);
            }
            return this.table;
        }

        /// <summary>
        /// セリアライズしたリストを取得する場合
        /// </summary>
        /// <returns></returns>
        public List<Type> GetList()
        {
            // Returns the serialized list itself, not a copy. The Add* properties use its Count to
            // detect an empty table.
            return this.list;
        }

        /// <summary>
        /// インスペクターを通して登録したリストをハッシュテーブルに変換する
        /// </summary>
        /// <param name="list">インスペクターを通して登録したリスト</param>
        /// <returns></returns>
        private static Dictionary<TKey, TValue> ConvertListToDictionary(List<Type> list)
        {
            Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

            foreach (var pair in list)
            {
                // Add throws ArgumentException on a duplicate key and ArgumentNullException on a
                // null key, so the inspector list must hold unique, non-null keys.
                dictionary.Add(pair.Key, pair.Value);
            }
            return dictionary;
        }
    }
}
