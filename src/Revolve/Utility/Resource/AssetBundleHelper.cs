/*
 * Fetches sprites, textures, text assets and game objects from remote asset bundles, with local
 * Resources used as a fallback for item images. GetAssetBundleUrl builds each bundle URL from the
 * container's asset base URL, a fixed "Android" segment, the asset version and a category path.
 * The nested Banner, Adv, Partner, Card and Effect classes build on that URL to name a bundle and
 * the asset inside it. LoadAssetBundle and LoadAssetBundleFolders merge concurrent requests
 * through the static dictionaries keyed by bundle URL: the first caller downloads and serves every
 * queued callback, and later callers only enqueue. The UniRx wrappers turn each callback into a
 * single OnNext followed by OnCompleted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;
using Debug = UnityEngine.Debug;
using Revolve.Models;
using System.Linq;
using Revolve.DataContainer;

namespace Revolve.Utility.Resource
{
	/// <summary>
	/// アセット管理用ヘルパー
	/// </summary>
	internal class AssetBundleHelper
	{
		/// <summary>ロード中アセットバンドル一覧</summary>
		public static Dictionary<string,List<Tuple<string, Action<UnityEngine.Object>>>> LoadingBundles = new Dictionary<string, List<Tuple<string, Action<UnityEngine.Object>>>>();
		/// <summary>ロード中アセットフォルダー一覧</summary>
		public static Dictionary<string,List<Tuple<string, Action<UnityEngine.Object[]>>>> LoadingBundleFolders = new Dictionary<string, List<Tuple<string, Action<UnityEngine.Object[]>>>>();
		/// <summary>
		/// Maps the last path segment of each bundle name in the manifest to its hash, and the
		/// loaders pass that hash as the cache version. A debug build fills it from
		/// CreateAssetDictionary on first use when it is null. In other builds it is read as
		/// already assigned. A request whose URL ends in a segment that is not a key downloads
		/// nothing and calls no callback.
		/// </summary>
		public static Dictionary<string, Hash128> assetDictionary;
		/// <summary>バトルパス上書き用変数類</summary>
		static string BattleXml = "/battle/xml";

		/// <summary>
		/// アイテムごとに記載された処理の中から、一つの処理を抽出して実行する。
		/// </summary>
		public static IEnumerator LoadFlexible (string itemId, Action<Sprite> complete) {
			// Passes an empty partner id; the category of itemId alone picks the loader.
			yield return LoadFlexible (string.Empty, itemId, complete);
		}

		public static IObservable<Sprite> LoadFlexibleUniRx (string itemId)
		{
			// Observable.FromCoroutine starts the coroutine on subscription, so each subscriber
			// triggers its own LoadFlexible run.
			return Observable.FromCoroutine<Sprite> ((observer) => LoadFlexible (string.Empty, itemId, observer));
		}

		/// <summary>
		/// アイテムごとに記載された処理の中から、一つの処理を抽出して実行する。
		/// </summary>
		public static IEnumerator LoadFlexible (string partnerId, string itemId, Action<Sprite> complete) {
			// The item category picks the source. Cards use the small card thumbnail. Partners use
			// the partner thumbnail with the default costume. Scenario and costume items use the
			// owning partner's goods image. Any other category loads synchronously from Resources.
			var type = ReceiveManager.GetItemCategory (itemId);
			switch (type) {
			case ReceiveManager.ItemCategories.card:
				yield return Card.LoadThumbSmall (CardModel.GetCardModel (itemId), complete);
				break;
			case ReceiveManager.ItemCategories.partner:
				yield return Partner.LoadThumbnail (itemId, complete);
				break;
			case ReceiveManager.ItemCategories.scenario:
				ScenarioQuestModel quest = ScenarioQuestModel.GetQuest (itemId);
				// For a scenario item, the partner comes from the quest model that itemId names,
				// and LoadGoods then loads that partner's "_i" image.
				yield return Partner.LoadGoods (quest.ModelData.PartnerId, itemId,  complete);
				break;
			case ReceiveManager.ItemCategories.costume:
				CostumeItemModel costumeModel = CostumeItemModel.GetCostume (itemId);
				// For a costume, the model's Target is passed as the partner id, and LoadGoods
				// then uses itemId itself as the asset name.
				yield return Partner.LoadGoods (costumeModel.ModelData.Target, itemId, complete);
				break;
			default:
				var ResourcePath = ResourcePathManager.GetItemResoucePath (itemId,string.Empty);
				// Resources.Load returns null when nothing exists at the path, so complete can
				// receive null. Here it runs in the same frame, without a yield.
				complete (Resources.Load<Sprite> (ResourcePath));
				break;
			}
		}

		/// <summary>
		/// Mirrors the callback overload branch for branch, except that every result goes to the
		/// observer, which is then completed.
		/// </summary>
		public static IEnumerator LoadFlexible (string partnerId, string itemId, IObserver<Sprite> observer) {
			var type = ReceiveManager.GetItemCategory (itemId);
			switch (type) {
			case ReceiveManager.ItemCategories.card:
				yield return Card.LoadThumbSmall (CardModel.GetCardModel (itemId), x => {
					observer.OnNext (x);
					observer.OnCompleted ();
				});
				break;
			case ReceiveManager.ItemCategories.partner:
				yield return Partner.LoadThumbnail (itemId, x => {
					observer.OnNext (x);
					observer.OnCompleted ();
				});
				break;
			case ReceiveManager.ItemCategories.scenario:
				ScenarioQuestModel quest = ScenarioQuestModel.GetQuest (itemId);
				yield return Partner.LoadGoods (quest.ModelData.PartnerId, itemId, x => {
					observer.OnNext (x);
					observer.OnCompleted ();
				});
				break;
			case ReceiveManager.ItemCategories.costume:
				CostumeItemModel costumeModel = CostumeItemModel.GetCostume (itemId);
				yield return Partner.LoadGoods (costumeModel.ModelData.Target, itemId, x => {
					observer.OnNext (x);
					observer.OnCompleted ();
				});
				break;
			default:
				var ResourcePath = ResourcePathManager.GetItemResoucePath (itemId,string.Empty);
				observer.OnNext (Resources.Load<Sprite> (ResourcePath));
				observer.OnCompleted ();
				break;
			}
		}

		/// <summary>
		/// ランクアイコン取得
		/// </summary>
		/// <param name="rank">ランク</param>
		/// <param name="complete">復帰</param>
		/// <returns>ローディングコルーチン</returns>
		public static IEnumerator LoadRankImage(string rank, Action<Sprite> complete) {
			string url = GetAssetBundleUrl("/rank/icon");
			// Every rank icon lives in the one "/rank/icon" bundle; for example rank "3" selects
			// asset "i_rank_3".
			yield return LoadAssetBundle<Sprite>(url, "i_rank_" + rank, complete);
		}

		public static IObservable<TextAsset> LoadBattleMapping (string BundlePath) {
			// Mapping and skill data share the "/battle/xml" bundle. Mapping loads the single
			// TextAsset whose name is BundlePath.
			string url = GetAssetBundleUrl (BattleXml);
			return Observable.FromCoroutine<TextAsset> (observer => LoadAssetBundleUniRx (url, BundlePath, observer));
		}

		public static IObservable<TextAsset[]> LoadBattleSkills (string BundlePath) {
			string url = GetAssetBundleUrl (BattleXml);
			// Skills go through the folder loader, so the result holds every TextAsset whose path
			// contains BundlePath, lowercased.
			return Observable.FromCoroutine<TextAsset[]> (observer => LoadAssetBundleFolderUniRx (url, BundlePath, observer));
		}

		public static string GetAssetBundleUrl (string BundlePath) {
			// Only debug builds bootstrap the container here. Release builds expect
			// InitializeDataContainer.Instance to already exist and be initialised.
			if (UnityEngine.Debug.isDebugBuild) {
				if (InitializeDataContainer.Instance == null) {
					GameObject initGameObject = new GameObject();
					initGameObject.name = "InitializeData";
					// The next line reads Instance right after AddComponent, so it relies on the
					// component setting Instance while it is being added.
					initGameObject.AddComponent<InitializeDataContainer>();
					InitializeDataContainer.Instance.KeepDestory();
				}
				// Falls back to the Develop environment when nothing has initialised the container
				// yet, so urlAsset and versionAsset are filled.
				if (!InitializeDataContainer.Instance.isInit) InitializeDataContainer.Instance.SetEnvironment(InitializeDataContainer.EnvironmentTypes.Develop);
			}

			// No separator is inserted between urlAsset and "Android", so urlAsset must end with
			// one. With urlAsset "U/" and versionAsset "V", "/card/t_small" yields
			// "U/Android/V/card/t_small".
			string urlBase = string.Format("{0}{1}/{2}", InitializeDataContainer.Instance.urlAsset, "Android", InitializeDataContainer.Instance.versionAsset);
			return string.Format("{0}{1}", urlBase, BundlePath);
		}

		/// <summary>
		/// Adapts the callback loader to a UniRx observer. If the callback never runs, the observer
		/// never completes.
		/// </summary>
		public static IEnumerator LoadAssetBundleUniRx<T> (string bundleUrl, string bundlePass, IObserver<T> observer) where T : UnityEngine.Object {
			yield return LoadAssetBundle<T> (bundleUrl, bundlePass, x => {
				observer.OnNext (x);
				observer.OnCompleted ();
			});
		}

		/// <summary>
		/// Same adapter for the folder loader, which emits the whole array as one value.
		/// </summary>
		public static IEnumerator LoadAssetBundleFolderUniRx<T> (string bundleUrl, string bundlePass, IObserver<T[]> observer) where T : UnityEngine.Object {
			yield return LoadAssetBundleFolders<T> (bundleUrl, bundlePass, x => {
				observer.OnNext (x);
				observer.OnCompleted ();
			});
		}

		/// <summary>
		/// Assetbundle取得（指定したアセット名）
		/// </summary>
		/// <param name="bundleUrl">読み込むアセットバンドルのパス</param>
		public static IEnumerator LoadAssetBundle<T> (string bundleUrl, Action<T> complete) where T : UnityEngine.Object {
			// Uses the last URL segment as the asset name. The Card, Partner and Effect loaders
			// rely on this by putting the asset name into the bundle path; for example
			// ".../card/t_small/c1_s" loads asset "c1_s".
			var words = bundleUrl.Split ('/');
			yield return LoadAssetBundle<T> (bundleUrl, words [words.Length - 1], complete);
		}

		/// <summary>
		/// Assetbundle取得（指定したアセット名）
		/// </summary>
		/// <param name="bundleUrl">読み込むアセットバンドルのパス</param>
		/// <param name="assetName">アセット名</param>
		public static IEnumerator LoadAssetBundle<T> (string bundleUrl, string assetName, Action<T> complete) where T : UnityEngine.Object {
			while (!Caching.ready) yield return null;

			// If this URL is already downloading, only the callback is queued, and the running
			// coroutine invokes it. This call ends at once, so the caller's yield does not wait
			// for the asset.
			if (LoadingBundles.Keys.Contains (bundleUrl)) {
				LoadingBundles [bundleUrl].Add (new Tuple<string,Action<UnityEngine.Object>> (assetName, x => {
					complete ((T)x);
				}));
				yield break;
			}
			// The first caller queues its own callback as well, so a single ForEach later serves
			// every requester in the order they registered.
			LoadingBundles.Add (bundleUrl, new List<Tuple<string,Action<UnityEngine.Object>>> ());
			LoadingBundles [bundleUrl].Add (new Tuple<string,Action<UnityEngine.Object>> (assetName, x => {
				complete ((T)x);
			}));

			if (UnityEngine.Debug.isDebugBuild && assetDictionary == null)
				yield return CreateAssetDictionary();

			// The lookup key is the last URL segment, matching how CreateAssetDictionary keys the
			// manifest; for example ".../rank/icon" looks up "icon".
			var assetKey = bundleUrl.Split('/').Last();
			if (assetDictionary.ContainsKey(assetKey)) {
				// LoadFromCacheOrDownload reuses the cached copy when the stored hash matches and
				// downloads otherwise. The using block disposes the WWW after the assets are taken
				// out.
				using (WWW www = WWW.LoadFromCacheOrDownload (bundleUrl, assetDictionary[assetKey])) {
					yield return www;

					// A download error is logged and the coroutine ends without calling any queued
					// callback.
					if (www.error != null) {
						UnityEngine.Debug.LogError ("notfound assetbundle => " + bundleUrl);
						yield break;
					}

					var bundle = www.assetBundle;

					// A download that has no bundle is logged and ends the same way.
					if (bundle == null) {
						UnityEngine.Debug.LogError ("error assetbundle => " + bundleUrl);
						yield break;
					}

					// Each element pairs a requested asset name with a callback that casts to the
					// requester's own T.
					LoadingBundles [bundleUrl].ForEach(e => {
						if (string.IsNullOrEmpty (e.Item1)) {
							// アセットが指定されていなければ最初のアセットを得る。
							e.Item2 (((T)bundle.mainAsset));
						} else {
							// アセットが指定されていればそのアセットを得る。
							var target = bundle.LoadAsset<T> (e.Item1);
							// A missing asset is only logged; the callback still runs below with
							// null, so callers must handle a null result.
							if(target == null) {
								UnityEngine.Debug.LogError ("notfound assetbundle/asset => " + bundleUrl + "/" + e.Item1);
							}
							e.Item2 (target);
						}
					});
					// アセット取出し終わったらメモリからアンロードしておく
					// trueだと表示してるのに見えなくなるので、メモリ使用量には注意を払うこと
					bundle.Unload (false);

					// Clearing the entry lets a later request for the same URL start a new load,
					// which can then be served from the cache.
					LoadingBundles.Remove (bundleUrl);
				}
			}
		}

		/// <summary>
		/// Builds the manifest URL as versionFileUrl + "/" + platform + "_core_" + versionAssetCode
		/// + ".manifest"; for example on Android with code 12 it ends in
		/// "/Android_core_12.manifest". The same code is the cache version.
		/// </summary>
		static IEnumerator CreateAssetDictionary () {
			var versionAssetExtension = ".manifest";
			var getUrl = InitializeDataContainer.Instance.versionFileUrl 
				+ "/" 
				+ Application.platform.ToString() 
				+ "_core_"
				+ InitializeDataContainer.Instance.versionAssetCode
				+ versionAssetExtension;
			using(WWW wwwc = WWW.LoadFromCacheOrDownload(getUrl, InitializeDataContainer.Instance.versionAssetCode)) {
				yield return wwwc;
				// The manifest bundle's main asset is read as the AssetBundleManifest, whose
				// bundle list and hashes fill the dictionary.
				AssetBundleManifest mani = wwwc.assetBundle.mainAsset as AssetBundleManifest;
				// Keys are the last path segment of each bundle name, each hash is read under the full
				// name; two bundles with the same file name in different folders make ToDictionary
				// throw on the duplicate key.
				assetDictionary = mani.GetAllAssetBundles ()
					.ToDictionary(url => url.Split('/').Last(), url => mani.GetAssetBundleHash(url));
				// Unload(false) frees the bundle while keeping the loaded manifest object, so the
				// hashes read above stay valid.
				wwwc.assetBundle.Unload (false);
			}
			yield break;
		}

		/// <summary>
		/// Assetbundle内のフォルダーからアセットを引っ張って返す
		/// フォルダーから引っ張るためフォルダー内の別のものは引っ張らないように注意
		/// </summary>
		/// <param name="bundleUrl">読み込むアセットバンドルのパス</param>
		/// <param name="assetName">フォルダー名</param>
		public static IEnumerator LoadAssetBundleFolders<T> (string bundleUrl, string assetName, Action<T[]> complete) where T : UnityEngine.Object {
			while (!Caching.ready)
				yield return null;
			// Same request merging as LoadAssetBundle, but in a separate dictionary, so a queued
			// caller gets an array and is not awaited.
			if (LoadingBundleFolders.Keys.Contains (bundleUrl)) {
				LoadingBundleFolders [bundleUrl].Add (new Tuple<string,Action<UnityEngine.Object[]>> (assetName, x => {
					complete (((T[])x));
				}));
				yield break;
			}
			LoadingBundleFolders.Add (bundleUrl, new List<Tuple<string,Action<UnityEngine.Object[]>>> ());
			LoadingBundleFolders [bundleUrl].Add (new Tuple<string,Action<UnityEngine.Object[]>> (assetName, x => {
				complete (((T[])x));
			}));

			var AssetNames = new List<string> ();
			if (UnityEngine.Debug.isDebugBuild && assetDictionary == null)
				yield return CreateAssetDictionary();

			var assetKey = bundleUrl.Split('/').Last();

			// The key lookup, the cache versioning and the failure handling match LoadAssetBundle;
			// on failure no folder callback runs.
			if (assetDictionary.ContainsKey(assetKey)) {
				using (WWW www = WWW.LoadFromCacheOrDownload (bundleUrl, assetDictionary[assetKey])) {
					yield return www;

					if (www.error != null) {
						UnityEngine.Debug.LogError ("notfound assetbundle => " + bundleUrl);
						yield break;
					}

					var bundle = www.assetBundle;

					if (bundle == null) {
						UnityEngine.Debug.LogError ("error assetbundle => " + bundleUrl);
						yield break;
					}
						
					// アセットバンドルからアセットをアセット名付きで確保できるかを調べる
					foreach (var name in bundle.GetAllAssetNames())
						AssetNames.Add (name);
			
					// 確保できてるはずなので処理を実行する。
					LoadingBundleFolders [bundleUrl].ForEach(e => {
						// Matching is a substring test of the lowercased request name against the
						// asset paths in the bundle. "skill" therefore also picks up "skill_ex"
						// paths, and an empty name matches every asset. LoadAsset<T> gives null
						// for an asset of another type, so the array can contain nulls.
						T[] test = AssetNames.FindAll(x => x.IndexOf(e.Item1.ToLower()) >= 0).Select(x => bundle.LoadAsset<T>(x)).ToArray();
						e.Item2 ((test));
					});

					// アセット取出し終わったらメモリからアンロードしておく
					// trueだと表示してるのに見えなくなるので、メモリ使用量には注意を払うこと
					bundle.Unload (false);

					// Frees the URL so a later folder request loads it again.
					LoadingBundleFolders.Remove (bundleUrl);
				}
			}
		}

		/// <summary>
		/// Each banner is its own bundle inside the pack or event folder, and its asset name
		/// repeats the file name.
		/// </summary>
		public static class Banner
		{
			/// <summary>バナーパス上書き用変数類</summary>
			private const string BannerPack = "/banner/pack";
			private const string BannerEvent = "/banner/event";
			/// <summary>
			/// バナー取得
			/// </summary>
			/// <param name="fileName">ファイル名</param>
			/// <param name="onCompleate">復帰</param>
			/// <returns>ローディングコルーチン</returns>
			public static IEnumerator LoadPack (string fileName,Action<Sprite> onCompleate) {
				string url = AssetBundleHelper.GetAssetBundleUrl (BannerPack);
				// For example fileName "b1" loads asset "b1" from the bundle at
				// ".../banner/pack/b1".
				yield return LoadAssetBundle<Sprite> (url+"/"+fileName, fileName, onCompleate);
			}

			/// <summary>
			/// イベントバナー取得
			/// </summary>
			/// <param name="fileName">ファイル名</param>
			/// <param name="onCompleate">復帰</param>
			/// <returns>ローディングコルーチン</returns>
			public static IEnumerator LoadEvent (string fileName,Action<Sprite> onCompleate) {
				string url = AssetBundleHelper.GetAssetBundleUrl (BannerEvent);
				yield return LoadAssetBundle<Sprite> (url+"/"+fileName, fileName, onCompleate);
			}
		}

		/// <summary>
		/// Same layout as the banners, but it loads Texture2D: one bundle per file, with the asset
		/// named like the file.
		/// </summary>
		public static class Adv
		{
			/// <summary>ADVパス上書き用変数類</summary>
			private const string AdvBackGround = "/adv/bg";
			private const string AdvCutIn = "/adv/cutin";

			/// <summary>
			/// 背景取得
			/// </summary>
			/// <param name="fileName">ファイル名</param>
			/// <param name="onCompleate">復帰</param>
			/// <returns>ローディングコルーチン</returns>
			public static IEnumerator LoadBg (string fileName, Action<Texture2D> onCompleate) {
				string url = AssetBundleHelper.GetAssetBundleUrl (AdvBackGround);
				yield return LoadAssetBundle<Texture2D> (url + "/" + fileName, fileName,  onCompleate);
			}

			/// <summary>
			/// カットイン取得
			/// </summary>
			/// <param name="fileName">ファイル名</param>
			/// <param name="onCompleate">復帰</param>
			/// <returns>ローディングコルーチン</returns>
			public static IEnumerator LoadCutIn (string fileName, Action<Texture2D> onCompleate) {
				string url = AssetBundleHelper.GetAssetBundleUrl (AdvCutIn);
				yield return LoadAssetBundle<Texture2D> (url + "/" + fileName, fileName, onCompleate);
			}
		}
		/// <summary>
		/// パートナー
		/// </summary>
		public static class Partner {
			/// <summary>パートナーパス上書き用変数類</summary>
			const string AvatarMedals = "/partner/medal";
			const string AvatarThumbnail = "/partner/t_small";
			const string AvatarScenario = "/partner/scenario";
			const string AvatarCostume = "/partner/cos";
			const string AvatarBustshot = "/partner/in";
			const string AvatarFull = "/partner/full";
			const string AvatarCutin = "/partner/cutin";
			const string AvatarBanner = "/partner/out";
			/// <summary>
			/// Every medal sits in the one medal bundle, with the asset named partnerId + "_m".
			/// </summary>
			public static IEnumerator LoadMedal (string partnerId, Action<Sprite> complete) {
				string url = AssetBundleHelper.GetAssetBundleUrl (AvatarMedals);
				yield return LoadAssetBundle<Sprite> (url, partnerId + "_m", complete);
			}

			public static IEnumerator LoadThumbnail (string partnerId, string costumeId, Action<Sprite> complete) {
				var costumeWords = costumeId.Split ('_');
				string url = AssetBundleHelper.GetAssetBundleUrl (AvatarThumbnail);
				// Only the text after the costume id's last underscore is used. For example
				// partner "p01" with costume "cos_002" gives asset "p01_002_s".
				yield return LoadAssetBundle<Sprite> (url, string.Format ("{0}_{1}_s", partnerId, costumeWords [costumeWords.Length - 1]), complete);
			}

			public static IEnumerator LoadThumbnail (string partnerId, Action<Sprite> complete) {
				// Splitting "_001" gives "" and "001", so the default thumbnail for "p01" is
				// "p01_001_s".
				yield return LoadThumbnail (partnerId, "_001", complete);
			}

			public static IEnumerator LoadCutin (string partnerId, string costumeId, Action<Sprite> complete) {
				string url = AssetBundleHelper.GetAssetBundleUrl (AvatarCutin);
				// The file name is built from partnerId with the fixed costume part "001"; for
				// example "p01" gives "p01_001_cutin".
				var filename = string.Format ("{0}_001_cutin", partnerId);
				yield return LoadAssetBundle<Sprite> (url, filename, complete);
			}

			public static IEnumerator LoadIngameBustshot (string partnerId, string costumeId, int expressId, Action<Sprite> complete) {
				var costumeWords = costumeId.Split ('_');
				// Each bustshot is its own bundle, and the asset name comes from the last URL
				// segment. For example partner "p01", costume "c_003" and expression 2 give
				// "/partner/in/p01_003_002_bl". D3 pads to three digits, and values above 999
				// print more.
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_{2}_{3:D3}_bl", AvatarBustshot, partnerId, costumeWords [costumeWords.Length - 1], expressId));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}

			public static IEnumerator LoadIngameBustshot (string partnerId, string costumeId,Action<Sprite> complete) {
				// The default expression is 1, written as "001".
				yield return LoadIngameBustshot (partnerId, costumeId, 1, complete);
			}

			public static IEnumerator LoadFullImage (string partnerId, string costumeId, int expressId, Action<Texture2D> complete) {
				var costumeWords = costumeId.Split ('_');
				// Same naming as the bustshot but with "_f" under "/partner/full", loaded as
				// Texture2D.
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_{2}_{3:D3}_f", AvatarFull, partnerId, costumeWords [costumeWords.Length - 1], expressId));
				yield return LoadAssetBundle<Texture2D> (url, complete);
			}

			public static IEnumerator LoadFullImage (string partnerId, string costumeId, Action<Texture2D> complete) {
				yield return LoadFullImage (partnerId, costumeId, 1, complete);
			}

			public static IEnumerator LoadOutgameBustshot (string partnerId, string costumeId, Action<Sprite> complete) {
				var costumeWords = costumeId.Split ('_');
				// Outgame bustshots carry no expression number; for example "p01" with "c_003"
				// gives "/partner/out/p01_003_bs".
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_{2}_bs", AvatarBanner, partnerId, costumeWords [costumeWords.Length - 1]));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}

			public static IEnumerator LoadGoods (string partnerId, string itemId, Action<Sprite> complete) {
				var partnerWords = partnerId.Split ('_');
				var itemType = ReceiveManager.GetItemCategory (itemId);
				// The category comes from itemId, not from partnerId. Any category other than
				// scenario or costume yields nothing and never calls complete.
				switch (itemType) {
				case ReceiveManager.ItemCategories.scenario:
					string urlScenario = AssetBundleHelper.GetAssetBundleUrl (AvatarScenario);
					// The scenario image depends only on the partner, so every scenario item of
					// one partner shows the same asset.
					yield return LoadAssetBundle<Sprite> (urlScenario, partnerId + "_i", complete);
					break;
				case ReceiveManager.ItemCategories.costume:
					string urlCostume = AssetBundleHelper.GetAssetBundleUrl (AvatarCostume);
					yield return LoadAssetBundle<Sprite> (urlCostume, itemId, complete);
					break;
				}
			}
		}

		/// <summary>
		/// カード
		/// </summary>
		public static class Card {
			/// <summary>カードパス上書き用変数類</summary>
			const string CardAnima = "/card/anima";
			const string CardDetail = "/card/detail";
			const string CardDetailBG = "/card/detail_bg";
			const string CardThumbLarge = "/card/t_large";
			const string CardThumbSmall = "/card/t_small";

			public static IEnumerator LoadDetail (CardModel card, Action<Sprite> complete) {
				// The model overloads read CardImageId, except LoadDetailBG, which reads CardBgId.
				yield return LoadDetail (card.ModelData.CardImageId, complete);
			}

			public static IEnumerator LoadDetail (string cardId, Action<Sprite> complete) {
				// Each card image is its own bundle; for example id "c100" gives
				// "/card/detail/c100_d", and the asset has the same name.
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_d", CardDetail, cardId));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}

			public static IEnumerator LoadDetailBG (CardModel card, Action<Sprite> complete) {
				yield return LoadDetailBG (card.ModelData.CardBgId, complete);
			}

			public static IEnumerator LoadDetailBG (string cardId, Action<Sprite> complete) {
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_d_bg", CardDetailBG, cardId));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}

			public static IEnumerator LoadThumbLarge (CardModel card, Action<Sprite> complete) {
				yield return LoadThumbLarge (card.ModelData.CardImageId, complete);
			}

			public static IEnumerator LoadThumbLarge (string cardId, Action<Sprite> complete) {
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_l", CardThumbLarge, cardId));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}

			public static IEnumerator LoadThumbSmall (CardModel card, Action<Sprite> complete) {
				yield return LoadThumbSmall (card.ModelData.CardImageId, complete);
			}

			public static IEnumerator LoadThumbSmall (string cardId, Action<Sprite> complete) {
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_s", CardThumbSmall, cardId));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}

			public static IObservable<Sprite> LoadThumbSmallAsObservable (CardModel card) {
				// Runs LoadThumbSmallCoroutine once for each subscription and emits one sprite.
				return Observable.FromCoroutine<Sprite> (observer => LoadThumbSmallCoroutine (card, observer));
			}

			public static IEnumerator LoadThumbSmallCoroutine (CardModel card, IObserver<Sprite> observer) {
				yield return LoadThumbSmall (card.ModelData.CardImageId, sprite => {
					observer.OnNext (sprite);
					observer.OnCompleted ();
				});
			}

			public static IEnumerator LoadAnima (CardModel card, Action<Sprite> complete) {
				yield return LoadAnima (card.ModelData.CardImageId,complete);
			}

			public static IEnumerator LoadAnima (string cardId, Action<Sprite> complete) {
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}_a", CardAnima, cardId));
				yield return LoadAssetBundle<Sprite> (url, complete);
			}
		}

		/// <summary>
		/// Battle Effect
		/// </summary>
		public static class Effect {
			/// <summary>バトルエフェクトパス上書き用変数類</summary>
			private const string effectPath = "/battle/effect";
			/// <summary>
			/// バトルエフェクトゲームオブジェクト取得
			/// </summary>
			/// <param name="fileName">ファイル名（例:OP_EF_01）</param>
			/// <param name="complete">復帰</param>
			/// <returns>ローディングコルーチン</returns>
			public static IEnumerator LoadSpfxEffect(string fileName, Action<GameObject> complete) {
				// The effect file name is both the bundle's last segment and the asset name; for
				// example "OP_EF_01" gives "/battle/effect/OP_EF_01".
				string url = AssetBundleHelper.GetAssetBundleUrl (string.Format ("{0}/{1}", effectPath, fileName));
				yield return LoadAssetBundle<GameObject> (url, complete);
			}
		}
	}
}
