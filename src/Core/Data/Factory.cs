using Core.DependencyInjection;
using UniRx;
using System;

namespace Core.Data
{
    using Utility;

	/// <summary>
	/// Builds data objects from the bundle map loaded by Setup; Generate needs Setup to have run
	/// first, because injector is null until then.
	/// </summary>
	public class Factory : Singleton<Factory>
	{
		private InjectorAssetBundleMapping injector;
        /// <summary>
        ///  요소를 DI 한다.
        /// </summary>
        /// <returns>모든 소스가 들어 왔을때 보낸다. => 러프</returns>
        public System.IObservable<Unit> Setup(string mapName)
        {
			injector = new InjectorAssetBundleMapping();
			// IsSetup turns true only when the bundle load emits, not when Setup returns.
			return injector.LoadAssetBundle(mapName).Do(_=> IsSetup=true).Select(_=> Unit.Default);
        }

        [System.ComponentModel.DefaultValue(false)]
		public bool IsSetup
		{
			get;
			private set;
		}

		/// <summary>
		/// 색인으로 요소를 DI 한다.
		/// </summary>
		/// <param name="key">생성 Key</param>
		/// <param name="index">색인 번호</param>
		/// <returns>생성 오브젝트</returns>
		public Data.Object Generate(string key, int index)
		{
            Data.Object obj=injector.Injection<Data.Object>(key, null);
            obj.Setup(key, index);

            return obj;
		}
	}
}
