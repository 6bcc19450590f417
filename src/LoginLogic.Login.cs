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
	/// Name of the file list that each download folder holds: a JSON array of JsonData.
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
		yield return Singleton<JsonApiModel>.Instance.PostRequest<AccountLoginResponse>(
			"account/login",
			loginData,
			null,
			null,
			null)
			.StartAsCoroutine(response => loginRes = response,
				exception => { });

		// JsonApiModel has already shown the error dialog, so this ends with an empty message.
		if (loginRes == null)
		{
			throw new Exception(string.Empty);
		}

		SessionModel session = loginRes.Session.ToModel<SessionModel, SessionModelData>();
		// The server's state wins over the stored one, e.g. after an account takeover.
		PlayerPrefsManager.SetTutorialState(loginRes.TutorialState);

		progress += PRLogin;
		observer.OnNext(progress);

		// マスターデータ取得
		// The request carries the stored master version; a 304 reply has no body and gives null.
		MasterResponse masterRes = null;
		bool isMasterError = false;
		yield return Singleton<JsonApiModel>.Instance.GetRequest<MasterResponse>(
			"master/master",
			session.GetHeaderData(),
			null)
			.StartAsCoroutine(response => masterRes = response,
				exception => isMasterError = true);

		if (isMasterError)
		{
			throw new Exception(string.Empty);
		}

		progress += PRMasterAPI;
		observer.OnNext(progress);

		// マスターデータのインサート
		// Only a version other than the stored one replaces the tables.
		if (masterRes != null && masterRes.version != PlayerPrefsManager.MasterVersion)
		{
			yield return InsertMaster(masterRes, progress, PRMasterInsert, observer);
			// Stored last, so an interrupted insert is done again on the next login.
			PlayerPrefsManager.MasterVersion = masterRes.version;
		}

		progress += PRMasterInsert;
		observer.OnNext(progress);

		// アセットダウンロード
		yield return LoadAssetBundles(progress, PRAssetDownload, observer);
		progress += PRAssetDownload;

		InitializeDataContainer initData = SingletonMonoBehaviour<InitializeDataContainer>.Instance;

		// アドベンチャーデータダウンロード
		if (initData.versionAdv != PlayerPrefsManager.AdvVerSion)
		{
			yield return DownloadFileList(string.Format("{0}{1}/", initData.urlAdv, initData.versionAdv), progress, PRAdvDownload, observer);
			PlayerPrefsManager.SetAdvVersion(initData.versionAdv);
		}

		progress += PRAdvDownload;
		observer.OnNext(progress);

		// サウンドデータダウンロード
		if (initData.versionSound != PlayerPrefsManager.InitializeDataVersionSound)
		{
			yield return DownloadFileList(string.Format("{0}{1}/", initData.urlSound, initData.versionSound), progress, PRSoundDownload, observer);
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
		yield return SetUp(session);

		observer.OnNext(1.0f);
		// Set last, so the scene change only happens after the user data is set.
		isCompleate = true;
	}

	/// <summary>
	/// マスターデータをSQLiteに登録する
	/// Each table field of MasterResponse is named like its table (the JSON key of shop differs).
	/// A table missing from the reply keeps its rows.
	/// </summary>
	IEnumerator InsertMaster(MasterResponse master, float start, float rate, IObserver<float> observer)
	{
		FieldInfo[] tables = typeof(MasterResponse).GetFields()
			.Where(field => field.FieldType == typeof(Dictionary<string, Dictionary<string, string>>))
			.ToArray();

		for (int i = 0; i < tables.Length; i++)
		{
			var rows = tables[i].GetValue(master) as Dictionary<string, Dictionary<string, string>>;
			if (rows != null)
			{
				SQLiteTool.Utility.Insert(tables[i].Name, rows.Values.ToList());
			}

			observer.OnNext(start + rate * (i + 1) / tables.Length);
			yield return 0;
		}
	}

	/// <summary>
	/// アセットダウンロード
	/// The asset files are fetched again only when their list or the asset URL changed since the
	/// last complete download. Progress goes from start to start + rate.
	/// </summary>
	IEnumerator LoadAssetBundles(float start, float rate, IObserver<float> observer)
	{
		string baseUrl = AssetBundleHelper.GetAssetBundleUrl("/");

		List<JsonData> fileList = null;
		yield return GetFileList(baseUrl, list => fileList = list);
		observer.OnNext(start + rate * 0.1f);

		int hashCode = GetListHashCode(fileList);
		if (hashCode != PlayerPrefsManager.DlTargetHashCode || baseUrl != PlayerPrefsManager.LastEnvironmentUrl)
		{
			yield return DownloadFiles(baseUrl, fileList, start + rate * 0.1f, rate * 0.9f, observer);
			// Stored after the download, so an interrupted one starts again next time.
			PlayerPrefsManager.DlTargetHashCode = hashCode;
			PlayerPrefsManager.LastEnvironmentUrl = baseUrl;
		}

		observer.OnNext(start + rate);
	}

	/// <summary>
	/// Fetches the file list under baseUrl and downloads every file in it.
	/// </summary>
	IEnumerator DownloadFileList(string baseUrl, float start, float rate, IObserver<float> observer)
	{
		List<JsonData> fileList = null;
		yield return GetFileList(baseUrl, list => fileList = list);
		yield return DownloadFiles(baseUrl, fileList, start, rate, observer);
	}

	/// <summary>
	/// ファイルリスト取得
	/// </summary>
	IEnumerator GetFileList(string baseUrl, Action<List<JsonData>> complete)
	{
		List<JsonData> fileList = null;
		yield return Singleton<JsonApiModel>.Instance.GetRequestUrl<List<JsonData>>(baseUrl + FileListName, null, null, null)
			.StartAsCoroutine(response => fileList = response,
				exception => { });

		// The error dialog is already shown by JsonApiModel.
		if (fileList == null)
		{
			throw new Exception(string.Empty);
		}

		complete(fileList);
	}

	/// <summary>
	/// ファイルダウンロード
	/// Each file goes to persistentDataPath under its FileName, where the sound player and the
	/// asset bundle manager read it.
	/// </summary>
	IEnumerator DownloadFiles(string baseUrl, List<JsonData> fileList, float start, float rate, IObserver<float> observer)
	{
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
