/*
 * Carries one command as a name plus parallel keys and values arrays, which are the public fields
 * JsonUtility reads and writes. Outgoing pairs collect in a private dictionary through SetValue,
 * and ConvertToJson copies them into the arrays before serializing. Incoming text fills the arrays
 * through ConvertFromJson. The typed getters look in the dictionary first, then scan the arrays,
 * and return a default when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Command.Communication
{
    /// <summary>
    /// JsonCommunicateObject
    /// </summary>
    [System.Serializable]
    public class JSONCommunicateObject
    {
        public string name;
        /// <summary>
        /// values[i] is the value for keys[i], so values must be at least as long as keys for the
        /// getters' scans.
        /// </summary>
        public string[] keys;
        public string[] values;
        /// <summary>
        /// Not serialized, because JsonUtility skips private fields without SerializeField and
        /// cannot write a Dictionary. Its pairs reach the text only through ConvertToJson.
        /// </summary>
        private Dictionary<string, string> parameter;

        /// <summary>
        /// JsonCommunicateObjectのname、keys、values変数をnullにする
        /// </summary>
        public JSONCommunicateObject()
        {
            name = null;
            keys = null;
            values = null;
        }

        /// <summary>
        /// nameのセッター
        /// </summary>
        /// <param name="name">
        /// nameに代入するstring変数
        /// </param>
        public void SetName(string name) 
        {
            this.name = name;
        }

        /// <summary>
        /// jsonテキストをクラスに代入する
        /// </summary>
        /// <param name="json"> 
        /// メソッド内でUnityEngine.JsonUtility.FromJsonOverwriteで使用するstring型のテキスト
        /// </param>
        public void ConvertFromJson(string json)
        {
            // Null or empty text leaves every field as it was.
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            // Text without an outer object or array is wrapped, so "name":"State" becomes
            // {"name":"State"}.
            if (json[0] != '{' && json[0] != '[')
            {
                json = "{" + json + "}";
            }
            // Overwrites only the fields present in the text; absent fields keep their previous
            // values.
            JsonUtility.FromJsonOverwrite(json, this);
        }

        /// <summary>
        /// キーと値をフィールドにセットする
        /// </summary>
        /// <param name="key">
        /// parameterのキーに代入するstring型の変数
        /// </param>
        /// <param name="value">
        /// parameterの値に代入するstring型の変数
        /// </param>
        public void SetValue(string key, string value)
        {
            if (parameter == null)
            {
                parameter = new Dictionary<string, string>();
            }
            // Dictionary.Add throws on a repeated key, so each key can be set only once per
            // object.
            parameter.Add(key, value);
        }


        /// <summary>
        /// JsonUtilityを使いJson形式にして文字列を出力する
        /// </summary>
        /// <returns>
        /// JsonUtility.ToJson(this)で出力された文字列を返す
        /// </returns>
        public string ConvertToJson()
        {
            // The Keys and Values of one Dictionary enumerate in matching order, so keys[i] pairs
            // with values[i]. With no SetValue call, arrays from a parsed message are serialized
            // unchanged.
            if (parameter != null)
            {
                keys = new string[parameter.Count];
                parameter.Keys.CopyTo(keys, 0);
                values = new string[parameter.Count];
                parameter.Values.CopyTo(values, 0);
            }
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// Keysのゲッター
        /// </summary>
        /// <param name="key">
        /// 代入するkeysのキー
        /// </param>
        /// <returns>
        /// keysのゲッター
        /// </returns>
        public string GetValue(string key)
        {
            string value = null;
            // A dictionary value wins over an array value with the same key. In the arrays the
            // first match is used, and a key found in neither place returns null.
            if (parameter != null && parameter.TryGetValue(key, out value))
            {
                return value;
            }
            for (int i = 0; keys != null && i < keys.Length; i++)
            {
                if (keys[i] == key)
                {
                    value = values[i];
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// string型変数をint型に変換して返す
        /// </summary>
        /// <param name="key">
        /// intに変換するkeysのstring型の変数
        /// </param>
        /// <returns>
        /// keysの変数をint.Parseで整数に変換して返す
        /// </returns>
        public int GetValueToInteger(string key)
        {
            int value = default(int);
            string found;
            if (parameter != null && parameter.TryGetValue(key, out found))
            {
                // int.Parse throws on non-numeric text and uses the current culture, unlike
                // GetValueToFloat, which parses with the invariant culture. A missing key returns
                // 0.
                return int.Parse(found);
            }
            for (int i = 0; keys != null && i < keys.Length; i++)
            {
                if (keys[i] == key)
                {
                    value = int.Parse(values[i]);
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// string変数型をfloat型に変換して返す
        /// </summary>
        /// <param name="key">
        /// floatに変換する変数key
        /// </param>
        /// <returns>
        /// keysの変数をfloat.Parseで実数型に変換して返す
        /// </returns>
        public float GetValueToFloat(string key)
        {
            float value = default(float);
            string found;
            if (parameter != null && parameter.TryGetValue(key, out found))
            {
                return float.Parse(found, System.Globalization.CultureInfo.InvariantCulture);
            }
            for (int i = 0; keys != null && i < keys.Length; i++)
            {
                if (keys[i] == key)
                {
                    value = float.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// string型の変数をbool型に変換して返す
        /// </summary>
        /// <param name="key">
        /// boolに変換するstring型の変数key
        /// </param>
        /// <returns>
        /// keysの変数をbool.Parseでブール型に変換して返す
        /// </returns>
        public bool GetValueToBoolean(string key)
        {
            bool value = false;
            string found;
            if (parameter != null && parameter.TryGetValue(key, out found))
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws on other
                // text; a missing key returns false.
                return bool.Parse(found);
            }
            for (int i = 0; keys != null && i < keys.Length; i++)
            {
                if (keys[i] == key)
                {
                    value = bool.Parse(values[i]);
                    break;
                }
            }

            return value;
        }
    }
}
