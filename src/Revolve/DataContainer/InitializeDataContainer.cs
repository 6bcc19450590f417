/*
 * Loads the server setup the app needs at startup and holds it in a singleton. LoadInitializeFile
 * fetches an initialize JSON keyed by version patterns and picks the entry that matches the app
 * version to read the maintenance state. It then fetches a per-version JSON that sets every server
 * URL and asset version; isInit and ErrorInfo report the outcome. In debug builds, SetEnvironment
 * and LoadEnvironmentFile fill the same properties from built-in values or a named file instead.
 * All loaders are coroutines, so callers must wait for them to finish before reading the
 * properties.
 */
using Newtonsoft.Json;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Revolve.DataContainer
{
    class InitializeDataContainer : SingletonMonoBehaviour<InitializeDataContainer>
    {
        /// <summary>
        /// ErrorInfo holds one of these after a load. None means no failure was recorded.
        /// </summary>
        public enum ErrorType
        {
            None,
            OldVersionApp,//古いVersionのApp
            NotFoundInitializeFile,//ini.json未発見 or 接続エラー
            NotFoundVersionFile,//version.json未発見 or 接続エラー
        }

        public enum EnvironmentTypes
        {
            Develop,
            Stable,
            Review,
            Staging,
            provision
        }

        /// <summary>
        /// Set true on success, on an unsupported app version, and in release builds even when the
        /// version file fails. So isInit alone does not mean the URLs are filled; check ErrorInfo
        /// as well.
        /// </summary>
        public bool isInit { get; private set; }

        public bool maintenanceFlag { get; private set; }

        public string maintenanceMessage { get; private set; }

        public string storeURL { get; private set; }

        //サーバ管理
        public string urlApi { get; private set; }//api
        public string urlResource { get; private set; }
        public string urlAsset { get; private set; }
        public string urlSound { get; private set; }
        public string urlAdv { get; private set; }
        public string urlPhoton { get; private set; }

        //environment用
        public string photonAppId { get; private set; }
        public string versionAsset { get; private set; }
        public string versionSound { get; private set; }
        public string versionAdv { get; private set; }

        // アセットバンドルのマニフェストの置き場所とバージョン（urlAsset/versionAssetから）
        public string versionFileUrl { get { return string.Format("{0}{1}/{2}", urlAsset, "Android", versionAsset); } }
        /// <summary>
        /// TryParse leaves code at 0 when versionAsset is null or not an integer, so a missing
        /// version reads as 0 instead of throwing.
        /// </summary>
        public int versionAssetCode { get { int code; int.TryParse(versionAsset, out code); return code; } }

        //Init
        public string initializeVersion { get; private set; }
        public ErrorType ErrorInfo { get; private set; }


        const string InitializeBaseURL = "https://init.example/";

        string GetInitializeURL()
        {
            string environment = "android";//人によって違う処理をしたい場合、URLを分ける必要性がある。その際はenvironmentを分ける。
            // The query value is the current local time as a 14-digit timestamp, so each request
            // URL differs and a cached copy is not reused.
            return string.Format("{0}{1}/{2}?={3}", InitializeBaseURL, environment, "ini.json", DateTime.Now.ToString("yyyyMMddHHmmss"));
        }

        string GetVersionURL(string version)
        {
            string environment = "android";//人によって違う処理をしたい場合、URLを分ける必要性がある。その際はenvironmentを分ける。
            // Uses the same base and timestamp query as the initialize URL, but points at
            // version/<version>.json.
            return string.Format("{0}{1}/{2}/{3}.json?={4}", InitializeBaseURL, environment, "version", version, DateTime.Now.ToString("yyyyMMddHHmmss"));
        }

        /// <summary>
        /// Each key of the downloaded object is a dotted pattern, and each part must equal the
        /// app's part or be "x". For example, app 1.2.3 matches x.x.x, 1.2.x and 1.2.3. Every
        /// matching entry overwrites the maintenance values, and only an exact match with no "x"
        /// stops the search.
        /// </summary>
        IEnumerator InitializeFile(string appVersion)
        {
            using (WWW www = new WWW(GetInitializeURL()))
            {
                yield return www;//通信終了待ち

                // On a download error only ErrorInfo is set; initializeVersion stays empty.
                // LoadInitializeFile stops when it sees this error code.
                if (www.error != null)
                {
                    Debug.LogError("ini.json notfund => " + GetInitializeURL());
                    ErrorInfo = ErrorType.NotFoundInitializeFile;
                    yield break;//通信エラー
                }

                //app version
                string[] appVersions = appVersion.Split('.');//アプリのVersionをchar[]で区切る例："1.0.2" = {"1","0","2"}

                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.text);
                foreach (var pair in dic)
                {
                    string[] versions = pair.Key.Split('.');//Version毎の設定をchar[]で区切る。
                    if (appVersions[0] == versions[0] || versions[0] == "x")
                    {
                        if (appVersions[1] == versions[1] || versions[1] == "x")
                        {
                            if (appVersions[2] == versions[2] || versions[2] == "x")
                            {
                                // Stores the app's own version, not the matched pattern.
                                // VersionFile therefore requests the file named after the exact
                                // app version, even when the match came through "x".
                                initializeVersion = string.Format("{0}.{1}.{2}", appVersions[0], appVersions[1], appVersions[2]);
                                InitializeIndividualData individuaData = JsonConvert.DeserializeObject<InitializeIndividualData>(pair.Value.ToString());
                                // Only "1", "true" or "TRUE" turn maintenance on; any other text,
                                // including "True" or null, turns it off.
                                this.maintenanceFlag = (individuaData.maintenanceFlag == "1" || individuaData.maintenanceFlag == "true" || individuaData.maintenanceFlag == "TRUE");
                                this.maintenanceMessage = individuaData.maintenanceMessage;

                                // Wildcard matches keep the loop running, so a later exact key can
                                // override them. Among wildcard matches, the last one read wins.
                                if (versions[0] != "x" && versions[1] != "x" && versions[2] != "x")
                                {
                                    break;//判定がstringそのもの(0.0.0)の場合は終了
                                }
                            }
                        }
                    }
                }//foreach

            }//using     
        }//InitializeFile

        IEnumerator VersionFile(string appVersion)
        {
            using (WWW www = new WWW(GetVersionURL(this.initializeVersion)))
            {
                yield return www;

                if (www.error != null)
                {
                    Debug.Log("version.json notfund => " + GetVersionURL(this.initializeVersion));
                    ErrorInfo = ErrorType.NotFoundVersionFile;
                    yield break;//通信エラー
                }

                // Every key is read through the indexer. If any of the keys below is missing,
                // KeyNotFoundException ends the coroutine and the remaining properties are left
                // unset.
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);

                //サーバ管理
                this.urlApi = dic["url_api"];
                this.urlResource = dic["url_resource"];
                this.urlAsset = dic["url_asset"];
                this.urlSound = dic["url_sound"];
                this.urlPhoton = dic["url_photon"];
                this.urlAdv = dic["url_adv"];

                //environment系
                this.photonAppId = dic["photon_app_id"];
                this.versionAsset = dic["version_asset"];
                this.versionSound = dic["version_sound"];
                this.versionAdv = dic["version_adv"];

            }//using
        }//VersionFile

        public IEnumerator LoadInitializeFile(string appVersion)
        {
            // Resetting both values first keeps results from an earlier call out of this one.
            this.ErrorInfo = ErrorType.None;
            this.initializeVersion = string.Empty;

            // Yielding StartCoroutine waits for the child coroutine to finish before the checks
            // below run.
            yield return StartCoroutine(InitializeFile(appVersion));

            if (this.ErrorInfo == ErrorType.NotFoundInitializeFile)
            {
                yield break;
            }

            // 対応するバージョンが無い場合は、応答の無いロード状態にする
            if (string.IsNullOrEmpty(this.initializeVersion))
            {
                // isInit is set even though no server URLs are loaded, and storeURL gives the
                // store page for this app.
                this.ErrorInfo = ErrorType.OldVersionApp;
                isInit = true;
                this.storeURL = "https://play.google.com/store/apps/details?id=com.example.cardgame";
                yield break;
            }

            yield return StartCoroutine(VersionFile(this.initializeVersion));

            // In a debug build, a missing version file leaves isInit false. SetEnvironment never
            // sets isInit, while LoadEnvironmentFile sets it when it succeeds.
            if (!Debug.isDebugBuild || this.ErrorInfo != ErrorType.NotFoundVersionFile)
            {
                isInit = true;
            }
        }

        /// <summary>
        /// Only in debug builds does this overwrite the server and version properties with built-in
        /// values for the chosen type. It leaves isInit and ErrorInfo untouched.
        /// </summary>
        public void SetEnvironment(EnvironmentTypes type)
        {
            if (Debug.isDebugBuild)
            {
                switch (type)
                {
                    case EnvironmentTypes.Develop:
                        this.urlApi = "http://dev-app.example/";
                        this.urlResource = "http://dev-resource.example/";
                        this.urlAsset = "http://dev-asset.example/";
                        this.urlSound = "http://dev-sound.example/";
                        this.urlPhoton = "http://dev-photon.example/";
                        this.urlAdv = "http://dev-adv.example/";
                        this.photonAppId = string.Empty;
                        this.versionAsset = "0";
                        this.versionSound = "0";
                        this.versionAdv = "998";
                        break;

                    case EnvironmentTypes.Stable:
                        this.urlApi = "http://stab-app.example/";
                        this.urlResource = "http://dev-resource.example/";
                        this.urlAsset = "http://dev-asset.example/";
                        this.urlSound = "http://dev-sound.example/";
                        this.urlPhoton = "http://dev-photon.example/";
                        this.urlAdv = "http://dev-adv.example/";
                        this.photonAppId = string.Empty;
                        this.versionAsset = "1";
                        this.versionSound = "0";
                        this.versionAdv = "4";
                        break;

                    case EnvironmentTypes.Staging:
                        this.urlApi = "http://stg-app.example/";
                        this.urlResource = "http://dev-resource.example/";
                        this.urlAsset = "http://dev-asset.example/";
                        this.urlSound = "http://dev-sound.example/";
                        this.urlPhoton = "http://dev-photon.example/";
                        this.urlAdv = "http://dev-adv.example/";
                        this.photonAppId = string.Empty;
                        this.versionAsset = "0";
                        this.versionSound = "0";
                        this.versionAdv = "0";
                        break;

                    case EnvironmentTypes.Review:

                        break;

                    case EnvironmentTypes.provision:

                        break;

                    default:
                        break;

                }//switch

            }
            else
            {
                Debug.LogError("Not Supported/isDebugBuild = " + Debug.isDebugBuild);
            }
        }

        public IEnumerator LoadEnvironmentFile(string word)
        {
            if (Debug.isDebugBuild)
            {
                string environment = "android";//人によって違う処理をしたい場合、URLを分ける必要性がある。その際はenvironmentを分ける。
                // The word becomes the third part of the file name. For example, the word "dev"
                // requests version/0.0.dev.json with the timestamp query.
                string url = string.Format("{0}{1}/{2}/0.0.{3}.json?={4}", InitializeBaseURL, environment, "version", word, DateTime.Now.ToString("yyyyMMddHHmmss"));

                using (WWW www = new WWW(url))
                {
                    yield return www;

                    if (www.error != null)
                    {
                        Debug.Log("version.json notfund => " + url);
                        ErrorInfo = ErrorType.NotFoundVersionFile;
                        yield break;//通信エラー
                    }

                    // Reads the same keys as VersionFile with the indexer, so a missing key throws
                    // here as well.
                    var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);

                    //サーバ管理
                    this.urlApi = dic["url_api"];
                    this.urlResource = dic["url_resource"];
                    this.urlAsset = dic["url_asset"];
                    this.urlSound = dic["url_sound"];
                    this.urlPhoton = dic["url_photon"];
                    this.urlAdv = dic["url_adv"];

                    //environment系
                    this.photonAppId = dic["photon_app_id"];
                    this.versionAsset = dic["version_asset"];
                    this.versionSound = dic["version_sound"];
                    this.versionAdv = dic["version_adv"];

                    // Unlike VersionFile, this path sets isInit itself, and only after every
                    // property has been read.
                    isInit = true;
                }//using

            }
            else
            {
                Debug.LogError("Not Supported/isDebugBuild = " + Debug.isDebugBuild);
            }
        }

        /// <summary>
        /// Initから降ってくる個体情報
        /// </summary>
        private class InitializeIndividualData
        {
            /// <summary>
            /// JsonProperty maps the snake_case keys and lets Json.NET fill these properties
            /// despite their private setters. The flag is kept as text and interpreted in
            /// InitializeFile.
            /// </summary>
            [JsonProperty("maintenance_flag")]
            public string maintenanceFlag { get; private set; }

            [JsonProperty("maintenance_message")]
            public string maintenanceMessage { get; private set; }
        }//Individual

    }//InitializeDataContainer
}//Revolve
