/*
 * Generic tree node for game data, holding an ordered list of named values and an ordered list of
 * named child objects, each list created only when first needed. Lookups search linearly and
 * return the first entry whose name matches, while the add and insert methods never check for
 * existing names, so duplicates can coexist. ArgumentsInjection replaces the value list with the
 * injected arguments, and InstanceInjection appends any injected Object as a child. Manager and
 * Factory drive it through GetObject, GetValue, AddObject, PopObject and Setup.
 */
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Data
{
    using Utility;

    public class Object : IObject
    {
        /// <summary>
        /// 오브젝트가 설정된 위치이다.
        /// </summary>
        private int index;

        /// <summary>
        /// A list that has not been created counts as empty here and in the key, array and
        /// has-checks below, so those members return 0, false or an empty array instead of null.
        /// </summary>
        public int ValueCount
        {
            get
            {
                int count = 0;
                if (dataValues != null)
                    count = dataValues.Count;
                return count;
            }
        }
        public int ObjectCount
        {
            get
            {
                int count = 0;
                if (objects != null)
                    count = objects.Count;
                return count;
            }
        }

        public bool HasValue
        {
            get
            {
                var result = false;
                if (dataValues != null)
                    result = dataValues.Count > 0;
                return result;
            }
        }

        public bool HasObject
        {
            get
            {
                var result = false;
                if (objects != null)
                    result = objects.Count > 0;
                return result;
            }
        }

        /// <summary>
		/// Value 를 추가.
		/// </summary>
        private List<KeyValuePair<string, Core.Data.Value.Object>> dataValues;
        /// <summary>
        /// 오브젝트 추가.
        /// </summary>
        private List<KeyValuePair<string, Object>> objects;

        public string[] GetDataKeys()
        {
            var keys = new string[0];
            if (dataValues != null)
                keys = dataValues.Select(x=>x.Key).ToArray();
            return keys;
        }

        public string[] GetObjectKeys()
        {
            var keys = new string[0];
            if (objects != null)
                keys = objects.Select(x => x.Key).ToArray();
            return keys;
        }

        public Object[] GetObjects()
        {
            var array = new Object[0];
            if (objects != null)
                array = objects.Select(x => x.Value).ToArray();
            return array;
        }

        public Core.Data.Value.Object[] GetValues()
        {
            Core.Data.Value.Object[] dataValues = new Core.Data.Value.Object[0];
            if(this.dataValues!=null)
                dataValues=this.dataValues.Select(x=>x.Value).ToArray();
            return dataValues;
        }

        /// <summary>
        /// 데이터 값을 가지고 온다.
        /// </summary>
        public virtual Core.Data.Value.Object GetValue(string key)
        {
            Core.Data.Value.Object dataValue = null;
            if (dataValues != null)
            {
                // Names are matched exactly and case-sensitively; with duplicate names the
                // earliest entry wins.
                var find = dataValues.FindIndex(x => x.Key == key);
                if (find != -1)
                    dataValue = dataValues[find].Value;
            }
            return dataValue;
        }

        /// <summary>
        /// Get-or-create: when the key is absent, a value is built from the type and text strings
        /// by Value.Object.Generate and appended, so later calls return that same instance;
        /// SafeGetValue("HP", "int", "0") on an empty object adds and returns an Integer 0.
        /// </summary>
        public virtual Core.Data.Value.Object SafeGetValue(string key, string _type, string _value)
        {
            Core.Data.Value.Object dataValue = null;
            if (dataValues != null)
            {
                var find = dataValues.FindIndex(x => x.Key == key);
                if (find != -1)
                    dataValue = dataValues[find].Value;
            }

            if (dataValue == null)
            {
                dataValue = Core.Data.Value.Object.Generate(_type, _value);
                if (dataValues == null)
                    dataValues = new List<KeyValuePair<string, Core.Data.Value.Object>>();
                dataValues.Add(new KeyValuePair<string, Core.Data.Value.Object>(key, dataValue));
            }

            return dataValue;
        }

        /// <summary>
        /// 지정 오브젝트를 가지고 온다.
        /// </summary>
        public virtual Data.Object GetObject(string key)
        {
            Data.Object obj = null;
            if (objects != null)
            {
                var find = objects.FindIndex(x => x.Key == key);
                if (find != -1)
                    obj = objects[find].Value;
            }
            return obj;
        }

        /// <summary>
        /// 오브젝트를 추가한다.
        /// </summary>
        public void AddObject(string name, Data.Object obj)
        {
            if (objects == null)
                objects = new List<KeyValuePair<string, Object>>();
            // Appends without checking names; a second child named "A" stays hidden from GetObject
            // behind the first one but still appears in GetObjects.
            objects.Add(new KeyValuePair<string, Object>(name, obj));
        }

        /// <summary>
        /// 값을 추가한다.
        /// </summary>
        public void AddValue(string name, Core.Data.Value.Object obj)
        {
            if (dataValues == null)
                dataValues = new List<KeyValuePair<string, Core.Data.Value.Object>>();
            dataValues.Add(new KeyValuePair<string, Core.Data.Value.Object>(name, obj));
        }

        public void InsertObject(int index, string name, Data.Object obj)
        {
            if (objects == null)
                objects = new List<KeyValuePair<string, Object>>();
            // The index must lie between 0 and the current count or List.Insert throws; on a list
            // created just above, only 0 is valid.
            objects.Insert(index, new KeyValuePair<string, Object>(name, obj));
        }

        public void InsertValue(int index, string name, Core.Data.Value.Object obj)
        {
            if (dataValues == null)
                dataValues = new List<KeyValuePair<string, Core.Data.Value.Object>>();
            dataValues.Insert(index, new KeyValuePair<string, Core.Data.Value.Object>(name, obj));
        }

        /// <summary>
        /// 오브젝트를 없엔다.
        /// </summary>
        public void RemoveObject(string name)
        {
            // Removes every child with that name, not just the first.
            if (objects != null)
                objects.RemoveAll(x => x.Key == name);
        }

        public void Clear()
        {
            if (objects != null)
                objects.Clear();
            if (dataValues != null)
                dataValues.Clear();
        }

        /// <summary>
        /// Copies the entries into new lists, so later adds and removes do not touch the source,
        /// but the value and child instances themselves stay shared with it.
        /// </summary>
        public void Clone(Object obj)
        {
            // Clearing first matters when the source lacks a list of one kind, because the old
            // entries of that kind would otherwise survive.
            Clear();

            if (obj.dataValues != null)
                dataValues = new List<KeyValuePair<string, Core.Data.Value.Object>>(obj.dataValues);
            if (obj.objects != null)
                objects = new List<KeyValuePair<string, Object>>(obj.objects);
        }

        /// <summary>
        /// 오브젝트를 잘라 담습니다.
        /// </summary>
        public Object PopObject(string name)
        {
            Object obj = null;
            if (objects != null)
            {
                // Only the first match is taken out; later entries with the same name stay.
                var find = objects.FindIndex(x => x.Key == name);
                if (find != -1)
                {
                    obj = objects[find].Value;
                    objects.RemoveAt(find);
                }
            }
            return obj;
        }

        /// <summary>
		/// 데이터 값을 잘라 담는다.
		/// </summary>
		public Core.Data.Value.Object PopValue(string name)
        {
            Core.Data.Value.Object dataValue = null;
            if (dataValues != null)
            {
                var find = dataValues.FindIndex(x => x.Key == name);
                if (find != -1)
                {
                    dataValue = dataValues[find].Value;
                    dataValues.RemoveAt(find);
                }
            }
            return dataValue;
        }

        /// <summary>
        /// Factory 에서 Setup 될 때.
        /// </summary>
        public virtual void Setup(string code, int index)
        {
            // Factory.Generate calls this right after injection with the key and index; this base
            // version keeps only the index.
            this.index = index;
        }

        public void InstanceInjection(string name, object instance)
        {
            // Instances of other types are ignored, and accepted objects are appended as AddObject
            // does, so duplicate names are kept.
            if (instance is Object)
            {
                if (objects == null)
                    objects = new List<KeyValuePair<string, Object>>();
                objects.Add(new KeyValuePair<string, Object>(name, instance as Object));
            }
        }

        public void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                // Replaces any existing values instead of merging with them; a null args leaves
                // them untouched.
                dataValues = new List<KeyValuePair<string, Core.Data.Value.Object>>(args.CloneArguments());
            }
        }
    }
}
