/*
 * Loads the Element and Race lookup tables from an asset bundle mapping, turning each injected
 * data object into an int-to-string dictionary. Setup returns an observable that, once the bundle
 * has loaded, fills both tables and then sets IsSetup.
 */
using Core.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;

namespace Core.Data
{
    using Utility;

	public class Enumerate : Singleton<Enumerate>
	{
		public Dictionary<int, string> Element;
		public Dictionary<int, string> Race;

        /// <summary>
        /// 요소를 DI 한다.
        /// </summary>
        /// <returns>모든 소스가 들어 왔을때 보낸다. => 러프</returns>
        public System.IObservable<Unit> Setup(string mapName)
        {
            var injector = new InjectorAssetBundleMapping();
            return injector.LoadAssetBundle(mapName).Do(_=> 
            {
                Element = LoadConstant(injector, "Element");
                Race = LoadConstant(injector, "Race");

                IsSetup = true;
            }).Select(_=>Unit.Default);
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool IsSetup
        {
            get;
            private set;
        }

        static Dictionary<int, string> LoadConstant(Injector injector, string key)
		{
            var obj = injector.Injection<Data.Object>(key, null);
			var dic = new Dictionary<int, string>();
			// Each data key must parse as an int, and a repeated number makes Dictionary.Add
			// throw; key "3" becomes entry 3 holding the value's string form.
			obj.GetDataKeys().ToList().ForEach(x => {
				dic.Add(int.Parse(x), obj.GetValue(x).ToString());
            });
			return dic;
		}
	}
}
