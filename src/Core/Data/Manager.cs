/*
 * Keeps the top-level named data objects and resolves slash-separated paths through them. The
 * first segment is matched in this registry and each later segment among the children of the
 * previous match. For value reads and for insert, remove or pop, the last segment is instead the
 * name acted on inside the resolved parent. Either Set overload creates the registry when it is
 * first needed.
 */
using System.Collections.Generic;
using Core.DependencyInjection;

namespace Core.Data
{
    using Utility;

	public class Manager : Singleton<Manager>
	{
		private List<KeyValuePair<string, Object>> objects;

		/// <summary>
		/// 오브젝트 생성
		/// </summary>
		public void Set(string manageKey, string diKey, int index = 0)
		{
			var obj = Singleton<Factory>.Instance.Generate(diKey, index);
			if (obj != null)
			{
				if (objects == null)
					objects = new List<KeyValuePair<string, Object>>();
				// Unlike the other overload, this appends even when the key already exists, and
				// lookups keep finding the earlier entry first.
				objects.Add(new KeyValuePair<string, Object>(manageKey, obj));
			}
		}

        /// <summary>
        /// 오브젝트 생성
        /// </summary>
		public void Set(string key, Object obj)
		{
			if (objects == null)
				objects = new List<KeyValuePair<string, Object>>();

            var find = objects.FindIndex(x => x.Key == key);
            if (find != -1)
                objects[find] = new KeyValuePair<string, Object>(key, obj);
            else
                objects.Add(new KeyValuePair<string, Object>(key, obj));
		}

        public void Remove(string key)
        {
            if (objects != null)
                objects.RemoveAll(x => x.Key == key);
        }

		public Object GetObject(string path)
		{
			var paths = path.Split('/');
			return GetObject(paths, false);
		}

		private Object GetObject(string[] paths, bool containValueName)
		{
			Object obj = null;
			// With a one-segment path and containValueName, no segment is walked and null comes
			// back, so GetValue("HP") on a bare key finds nothing.
			var loop = paths.Length;
			// Dropping the last segment leaves the parent: "Player/Stats/HP" walks Player then
			// Stats, and the caller reads HP from Stats.
			if (containValueName)
				loop -= 1;
			for (var i = 0; i < loop; ++i)
			{
				if (obj == null)
				{
					if (objects == null)
						return null;

					var find = objects.FindIndex(x => x.Key == paths[i]);
					if (find != -1)
						obj = objects[find].Value;
					else
						break;
				}
				else
				{
					obj = obj.GetObject(paths[i]);
					if (obj == null)
						break;
				}
			}
			return obj;
		}

		public void InsertObject(string path, Object obj)
		{
			var paths = path.Split('/');
			var target = GetObject(paths, true);

			target.AddObject(paths[paths.Length - 1], obj);
		}

		public void RemoveObject(string path)
		{
			var paths = path.Split('/');
			var target = GetObject(paths, true);

			target.RemoveObject(paths[paths.Length - 1]);
		}

		public Object PopObject(string path)
		{
			var paths = path.Split('/');
			var target = GetObject(paths, true);

			return target.PopObject(paths[paths.Length - 1]);
		}

		/// <summary>
		/// 오브젝트 값을 가르킨다.
		/// </summary>
		public Core.Data.Value.Object GetValue(string path)
		{
			Core.Data.Value.Object dataValue = null;

			var paths = path.Split('/');
			var target = GetObject(paths, true);
			if (target != null)
				dataValue = target.GetValue(paths[paths.Length - 1]);

			return dataValue;
		}
	}
}
