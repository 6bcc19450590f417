#region using statements
using Assets;
using Assets.Revolve.Scripts.Utility.File;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UniRx;
#endregion

/// <summary>
/// ログインとデータダウンロード
/// </summary>
public partial class LoginLogic
{
	/// <summary>
	/// Name of the file list that each download folder holds: a JSON array of JsonData (for the
	/// assets, the bundle names and hashes).
	/// </summary>
	private const string FileListName = "filelist.json";

	/// <summary>
	/// ログイン処理
	/// Order: account/login, master data, assets, ADV data, sounds, then SetUp. Progress is the
	/// sum of the shares at the top of the class.
	/// </summary>
	IEnumerator Login(IObserver<float> observer)
	{
		float progress = 0.0f;
		observer.OnNext(progress);
		yield return 0;

		// ログイン
		Dictionary<string, string> loginData = new Dictionary<string, string>();
		loginData.Add("login_id", PlayerPrefsManager.LoginId.ToString());
		loginData.Add("pass_code", PlayerPrefsManager.PassCode);

		AccountLoginResponse loginRes = null;
		Exception loginError = null;
		yield return Singleton<JsonApiModel>.Instance.PostRequest<AccountLoginResponse>(
			"account/login",
			loginData,
			null,
			null,
			null)
			.StartAsCoroutine(response => loginRes = response,
				exception => loginError = exception);

		// JsonApiModel has already shown the dialog for an ApiException, so that ends with an empty
		// message; any other failure is rethrown, so Start's handler shows a dialog for it.
		if (loginRes == null)
		{
			throw loginError is ApiException ? new Exception(string.Empty) : loginError ?? new Exception(string.Empty);
		}

		SessionModel session = loginRes.Session.ToModel<SessionModel, SessionModelData>();
		// The server's state wins over the stored one, e.g. after an account takeover.
		PlayerPrefsManager.SetTutorialState(loginRes.TutorialState);

		progress += PRLogin;
		observer.OnNext(progress);

		// マスターデータ取得
		// The request carries the stored master version; a 304 reply has no body and gives null.
		MasterResponse masterRes = null;
		Exception masterError = null;
		yield return Singleton<JsonApiModel>.Instance.GetRequest<MasterResponse>(
			"master/master",
			session.GetHeaderData(),
			null)
			.StartAsCoroutine(response => masterRes = response,
				exception => masterError = exception);

		if (masterError != null)
		{
			throw masterError is ApiException ? new Exception(string.Empty) : masterError;
		}

		progress += PRMasterAPI;
		observer.OnNext(progress);

		// マスターデータのインサート
		// Only a version other than the stored one replaces the tables. Each table field of
		// MasterResponse is named like its table (only the JSON key of shop differs); a table
		// missing from the reply keeps its rows.
		if (masterRes != null && masterRes.version != PlayerPrefsManager.MasterVersion)
		{
			FieldInfo[] tables = typeof(MasterResponse).GetFields()
				.Where(field => field.FieldType == typeof(Dictionary<string, Dictionary<string, string>>))
				.ToArray();
			for (int i = 0; i < tables.Length; i++)
			{
				var rows = tables[i].GetValue(masterRes) as Dictionary<string, Dictionary<string, string>>;
				if (rows != null)
				{
					SQLiteTool.Utility.Insert(tables[i].Name, rows.Values.ToList());
				}
				observer.OnNext(progress + PRMasterInsert * (i + 1) / tables.Length);
				yield return 0;
			}
			// Stored last, so an interrupted insert is done again on the next login.
			PlayerPrefsManager.MasterVersion = masterRes.version;
		}

		progress += PRMasterInsert;
		observer.OnNext(progress);

		// The steps below run step by step inside this coroutine, so an exception thrown in them
		// reaches the error handler in Start.
		IEnumerator step;

		// アセットダウンロード
		step = LoadAssetBundles(progress, PRAssetDownload, observer);
		while (step.MoveNext()) yield return step.Current;
		progress += PRAssetDownload;

		InitializeDataContainer initData = SingletonMonoBehaviour<InitializeDataContainer>.Instance;

		// アドベンチャーデータダウンロード
		if (initData.versionAdv != PlayerPrefsManager.AdvVerSion)
		{
			step = DownloadFileList(string.Format("{0}{1}/", initData.urlAdv, initData.versionAdv), progress, PRAdvDownload, observer);
			while (step.MoveNext()) yield return step.Current;
			PlayerPrefsManager.SetAdvVersion(initData.versionAdv);
		}

		progress += PRAdvDownload;
		observer.OnNext(progress);

		// サウンドデータダウンロード
		if (initData.versionSound != PlayerPrefsManager.InitializeDataVersionSound)
		{
			step = DownloadFileList(string.Format("{0}{1}/", initData.urlSound, initData.versionSound), progress, PRSoundDownload, observer);
			while (step.MoveNext()) yield return step.Current;
			PlayerPrefsManager.InitializeDataVersionSound = initData.versionSound;
		}

		progress += PRSoundDownload;
		observer.OnNext(progress);

		//BGM,SEを開放含めた再読み込み
		// As in ReLogin: the downloaded sheets replace the bundled title and SE sheets.
		CRISoundPlayer.Instance.BGMStop("Title");
		CRISoundPlayer.Instance.UnloadCueSeet("Title");
		CRISoundPlayer.Instance.UnloadCueSeet("SE");
		CRISoundPlayer.Instance.LoadFile("Bgm");
		CRISoundPlayer.Instance.LoadFile("SE");
		CRISoundPlayer.Instance.UpdateVolume();

		// ユーザーデータ取得
		step = SetUp(session);
		while (step.MoveNext()) yield return step.Current;

		observer.OnNext(1.0f);
		// Set last, so the scene change only happens after the user data is set.
		isCompleate = true;
	}

	/// <summary>
	/// アセットダウンロード
	/// The asset list names every bundle with its hash: AssetBundleHelper loads the bundles by
	/// these hashes, and the bundles are fetched into the cache again only when the list or the
	/// asset URL changed since the last complete download. Progress goes from start to
	/// start + rate.
	/// </summary>
	IEnumerator LoadAssetBundles(float start, float rate, IObserver<float> observer)
	{
		string baseUrl = AssetBundleHelper.GetAssetBundleUrl("/");
		List<JsonData> fileList = null;
		IEnumerator read = ReadFileList(baseUrl, list => fileList = list);
		while (read.MoveNext()) yield return read.Current;

		// As the manifest gives them: keyed by the last part of the bundle name.
		AssetBundleHelper.assetDictionary = fileList.ToDictionary(data => data.FileName.Split('/').Last(), data => Hash128.Parse(data.Hash));

		int hashCode = GetListHashCode(fileList);
		if (hashCode != PlayerPrefsManager.DlTargetHashCode || baseUrl != PlayerPrefsManager.LastEnvironmentUrl)
		{
			for (int i = 0; i < fileList.Count; i++)
			{
				using (WWW www = WWW.LoadFromCacheOrDownload(baseUrl + fileList[i].FileName, Hash128.Parse(fileList[i].Hash)))
				{
					while (!www.isDone)
					{
						observer.OnNext(start + rate * (i + www.progress) / fileList.Count);
						yield return null;
					}
					if (www.error != null)
					{
						throw new Exception(www.error);
					}
					// Only the cached copy is wanted here.
					www.assetBundle.Unload(false);
				}
			}
			// Stored after the download, so an interrupted one starts again next time.
			PlayerPrefsManager.DlTargetHashCode = hashCode;
			PlayerPrefsManager.LastEnvironmentUrl = baseUrl;
		}

		observer.OnNext(start + rate);
	}

	/// <summary>
	/// ファイルリスト取得
	/// Reads the file list under baseUrl. Failures are thrown from this routine itself.
	/// </summary>
	IEnumerator ReadFileList(string baseUrl, Action<List<JsonData>> complete)
	{
		using (WWW www = new WWW(baseUrl + FileListName))
		{
			yield return www;

			if (www.error != null)
			{
				throw new Exception(www.error);
			}
			complete(JsonConvert.DeserializeObject<List<JsonData>>(www.text));
		}
	}

	/// <summary>
	/// ファイルダウンロード
	/// Downloads each file of the list under baseUrl to persistentDataPath under its FileName,
	/// where the sound player reads it. Progress goes from start to start + rate. Failures are
	/// thrown from this routine itself.
	/// </summary>
	IEnumerator DownloadFileList(string baseUrl, float start, float rate, IObserver<float> observer)
	{
		List<JsonData> fileList = null;
		IEnumerator read = ReadFileList(baseUrl, list => fileList = list);
		while (read.MoveNext()) yield return read.Current;

		if (fileList.Count == 0)
		{
			yield break;
		}

		List<AssetInstaller.InstallData> installList = fileList
			.Select(data => new AssetInstaller.InstallData(baseUrl + data.FileName, Path.Combine(Application.persistentDataPath, data.FileName)))
			.ToList();

		var notifier = new ScheduledNotifier<float>();
		notifier.Subscribe(x => observer.OnNext(start + rate * x));

		Exception error = null;
		yield return this.AssetInstallAyncAsObservable(installList, notifier)
			.StartAsCoroutine(_ => { }, exception => error = exception);

		if (error != null)
		{
			throw error;
		}
	}

	/// <summary>
	/// Hash of the whole list, from every file's name and hash; the same list always gives the
	/// same value, so it can be compared with the stored one.
	/// </summary>
	static int GetListHashCode(List<JsonData> fileList)
	{
		int hashCode = 17;
		foreach (var data in fileList)
		{
			foreach (char c in data.FileName + ":" + data.Hash + ";")
			{
				hashCode = unchecked(hashCode * 31 + c);
			}
		}
		return hashCode;
	}
}
