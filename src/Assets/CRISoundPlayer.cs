/*
 * Central audio player built on CRI ADX: it picks an ACF file at startup, adds cue sheets by name,
 * and plays BGM, sound effects and voices through one CriAtomSource per cue sheet. GetCueSrouce is
 * the shared path: every play, stop, pause and unload call looks up, or lazily adds, the source
 * for a sheet name in _criAtomSources. Cue names come from the enum member names via ToString, so
 * members have to match the cue names in the loaded sheets. The startup sheets and category
 * volumes are in place only once OnStart has set isInit, and OnApplicationPause pauses and resumes
 * all registered sources together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;

namespace Assets
{
    public class CRISoundPlayer : SingletonMonoBehaviour<CRISoundPlayer>
    {
        /// <summary>
        /// Cue sheet names that also key the sources; SeSouceName doubles as the category name
        /// UpdateVolume sets for sound effects.
        /// </summary>
        public const string BgmScouceName = "Bgm";
        public const string SeSouceName = "SE";
        public const string TitleSouceName = "Title";

        /// <summary>
        /// One CriAtomSource per cue sheet name, all attached to this GameObject; GetCueSrouce
        /// fills it lazily and UnloadCueSeet removes entries one at a time.
        /// </summary>
        private readonly Dictionary<string, CriAtomSource> _criAtomSources = new Dictionary<string, CriAtomSource>();

        private CriAtom _criAtom;

        /// <summary>
        /// Sources that have played a voice cue, each listed once; the PlayVoice methods add to it
        /// and UnloadCueSeet removes the source of an unloaded sheet.
        /// </summary>
        private readonly List<CriAtomSource> VoiceAtomSource = new List<CriAtomSource>();

        public CriAtom criAtom
        {
            get
            {
                // A destroyed component compares as false in Unity, so the search runs again if
                // the cached CriAtom was destroyed; it looks at this GameObject and its active
                // descendants.
                return _criAtom ? _criAtom : _criAtom = GetComponentInChildren<CriAtom>();
            }
        }

        /// <summary>
        /// Each member name is the cue name the voice methods play, so renaming a member breaks its
        /// cue lookup; None is played as a cue called "None" like any other member.
        /// </summary>
        public enum VoiceTypeEnum
        {
            //挨拶
            Start,

            //自分のターン開始
            MyTurnNormal,

            //自分のターン開始不利状態
            MyTurnBad,

            //自分のターン開始有利状態
            MyTurnGood,

            //プレイヤードロー
            Draw,

            //プレイヤー手札投げ
            ThrowHand,

            //アニマカードセット
            AnimaSet,

            //アニマスキル使用
            AnimaUse,

            //ギミックカードセット
            GimmickSet,

            //ギミック発動
            GimmickUseMyTurn,

            //ギミック発動（相手ターン中）
            GimmickUseEnemyTurn,

            //攻撃ボタンTAP
            Attack,

            //バトルスタート
            DirectAttack,

            //アタック攻撃終了時
            EndAttack,

            //ガード・攻撃を受けた時
            Damage,

            //ガード・攻撃を受け終わった時
            EndDamage,

            //必殺技
            SpecialCard,

            //ターン終了
            TurnEndNormal,

            //ターン終了不利状態
            TurnEndBad,

            //ターン終了有利状態
            TurnEndGood,

            //ターンの待機
            Wait,

            //勝利
            Win,

            //敗北
            Lose,

            //降参
            Giveup,

            //通常立ち絵
            Emo_06,

            //笑顔立ち絵
            Emo_01,

            //照れ立ち絵
            Emo_03,

            //困り立ち絵
            Emo_05,

            //怒り立ち絵
            Emo_07,

            //皿う立ち絵
            Emo_02,

            //真面目立ち絵
            Emo_04,
            
            //プレゼントタイトル
            CommuPresent,

            //イベントタイトル
            CommuEvents,

            //朝タイトル
            CommuMorning,

            //昼タイトル
            CommuNoon,

            //夜タイトル
            CommuNight,

            //親愛度タイトル
            CommuFavorability,

            //通常タイトル
            CommuNormal,

            //アニマへの攻撃
            PowerAttack,

            //ボイスなし
            None,
        }
        /// <summary>
        /// PlayBgm plays the cue named after the member from the given sheet, so member names must
        /// match the BGM cue names.
        /// </summary>
        public enum BgmTypeEnum
        {
            //マイページ(ウチ).他の数量限定画面.他の重要イベント
            BGM_01,

            //ガチャ・ドラゴンキャッスル.ガチャ結果画面.宝箱
            BGM_02,

            //ショップ・通常クエスト選択.パーツ捜索
            BGM_03,
            
            //幸せの地平線画面
            BGM_04,

            //ドラゴン倉庫.ドラゴン強化
            BGM_05,

            //パズル(通常戦闘)  
            BGM_06,

            //デッキ編成
            BGM_07,

            //シナリオ(通常)・装備作成.素材錬成
            BGM_08,

            //パズル(ドラゴン突入)
            BGM_09,

            //ルドラVer1（AS上限解放したType:01とType:02を持っていない場合）
            BGM_10,

            //ルドラVer2（AS上限解放したType:01とType:02を持っている場合）
            BGM_11,
            
            //ボス戦.ドラゴン戦.対人戦
            BGM_12
        }
        /// <summary>
        /// PlaySe plays the cue named after the member from the SE sheet, so member names must
        /// match that sheet's cues.
        /// </summary>
        public enum SeTypeEnum
        {
            /// <summary>
            /// ボタンクリック、汎用ボタン
            /// </summary>
            SE_01,
            /// <summary>
            /// パズル戦で選択確定
            /// </summary>
            SE_02,
            /// <summary>
            /// 画面遷移、演出（色々なところから）
            /// </summary>
            SE_03,
            /// <summary>
            /// 画面遷移（Home画面右下のキャラクター）
            /// </summary>
            SE_04,
            /// <summary>
            /// デッキセレクト画面遷移
            /// </summary>
            SE_05,
            /// <summary>
            /// 現在未使用
            /// </summary>
            SE_06,
            /// <summary>
            /// 画面遷移（Gacha、円が飛びながら開く画面遷移）
            /// </summary>
            SE_07,
            /// <summary>
            /// ガチャ報酬画面を回すとき
            /// </summary>
            SE_08,
            /// <summary>
            /// お知らせボタン、お知らせボタンポップ消込
            /// </summary>
            SE_09,
            /// <summary>
            /// お知らせ情報ウインドウ表示、プレゼント結果表示
            /// </summary>
            SE_10,
            /// <summary>
            /// サブ画面からHOMEに遷移
            /// </summary>
            SE_11,
            /// <summary>
            /// 秘球入手が確定するとき
            /// </summary>
            SE_12,
            /// <summary>
            /// ゴールド買うとき、マナかけらを消費する時
            /// </summary>
            SE_13,
            /// <summary>
            /// ドラゴンフィードの時聴こえる動作音
            /// </summary>
            SE_14,
            /// <summary>
            /// ドラゴンフィード成功
            /// </summary>
            SE_15,
            /// <summary>
            /// ドラゴンフィード失敗　stone01の引数は失敗回数　1～5
            /// </summary>
            SE_16,
            /// <summary>
            /// シナリオ-通常クエストのMissionリワードを受け取る時
            /// </summary>
            SE_17,
            /// <summary>
            /// 装備作成で音速が鳴りたい時、ドラゴン倉庫でドラゴン売却時
            /// </summary>
            SE_18,
            /// <summary>
            /// なかよし度の上昇アニメ時、ソシャゲシナリオ・ミッション情報報告時
            /// </summary>
            SE_19,
            /// <summary>
            /// アイテム欄の中央の装備アイテムカードが並ぶ時
            /// </summary>
            SE_20,
            /// <summary>
            /// ドラゴンカード（中央）が吸い込まれてドラゴンの扉が開く時
            /// </summary>
            SE_21,
            /// <summary>
            /// ボス戦リザルト画面、パズル2戦目フラッシュ演出
            /// </summary>
            SE_22,
            /// <summary>
            /// ゴールドの追加
            /// </summary>
            SE_23,
            /// <summary>
            /// ゴールドの削除
            /// </summary>
            SE_24,
            /// <summary>
            /// 親愛度が上がるとき
            /// </summary>
            SE_25,
            /// <summary>
            /// 親愛度の数を表示する時
            /// </summary>
            SE_26,
            /// <summary>
            /// 親愛度レベル表示
            /// </summary>
            SE_27,
            /// <summary>
            /// ドラゴンバトル開始
            /// </summary>
            SE_28,
            /// <summary>
            /// シナリオリザルトレベルアップ　or ニャミットの称号が変わる演出
            /// </summary>
            SE_29,
            /// <summary>
            /// ガチャ画面の画面タッチ演出で使用（コミュニティ報酬獲得演出でも使用）
            /// </summary>
            SE_30,
            /// <summary>
            /// シナリオ-通常クエストで特別ミッションの条件を満たした時
            /// </summary>
            SE_31,
            /// <summary>
            /// ルドラの色が変わった時にルドラの色を強調する演出
            /// </summary>
            SE_32,
            /// <summary>
            /// シナリオ選択画面、ガチャ引いた時の演出
            /// </summary>
            SE_33,
            /// <summary>
            /// ガチャ画面で円が飛び込んでくる演出
            /// </summary>
            SE_34,
            /// <summary>
            /// デッキセレクト、ドラゴン強化画面でドラゴンが出るまでの演出
            /// </summary>
            SE_35,
            /// <summary>
            /// ガチャ画面で円が飛び込んでくるバウンド演出
            /// </summary>
            SE_36,
            /// <summary>
            /// ガチャ画面で円が開く演出
            /// </summary>
            SE_37,
            /// <summary>
            /// ガチャ画面で羽がひらひらする演出
            /// </summary>
            SE_38,
            /// <summary>
            /// デッキセレクトで出てくるドラゴンが来る演出
            /// </summary>
            SE_39,
            /// <summary>
            /// リザルト画面でスコア（サイドツイスト）
            /// </summary>
            SE_40,
            /// <summary>
            /// リザルト画面でスコア（サイドドロップ）
            /// </summary>
            SE_41,
            /// <summary>
            /// リザルト画面でスコア（ダメージ数）
            /// </summary>
            SE_42,
            /// <summary>
            /// リザルト画面でスコア（TOTAL）
            /// </summary>
            SE_43,
            /// <summary>
            /// ガチャ裏表示
            /// </summary>
            SE_44,
            /// <summary>
            /// ランキングの入賞者の報酬
            /// </summary>
            SE_45,
            /// <summary>
            /// パズル戦積みギミック化する時
            /// </summary>
            SE_46,
            /// <summary>
            /// 会話シーンに遷移するとき
            /// </summary>
            SE_47,
            /// <summary>
            /// スキップボタンが押された時
            /// </summary>
            [System.Obsolete]
            SE_48,
            /// <summary>
            /// ミッションリワード獲得演出（Title：１種類）
            /// </summary>
            SE_49,
            /// <summary>
            /// キャスト初解放演出（Title：１種類）
            /// </summary>
            SE_50,
            /// <summary>
            /// アンロック演出
            /// </summary>
            SE_51,
            /// <summary>
            /// 開催中のイベント一覧が並び終わった時
            /// </summary>
            SE_52,
            /// <summary>
            /// 確認ウィンドウの決定
            /// </summary>
            SE_SYS_OK,
            /// <summary>
            /// 確認ウィンドウのキャンセル
            /// </summary>
            SE_SYS_NO
        }

        /// <summary>
        /// Becomes true only at the end of OnStart, after the ACF is chosen, the Title and SE
        /// sheets are added and volumes are applied; nothing resets it.
        /// </summary>
        public bool isInit { get; private set; }

        protected override void OnStart()
        {
            KeepDestory();

            // GetComponentInChildren skips inactive objects, so the direct children are activated
            // first to let the criAtom getter find a CriAtom on one of them; deeper descendants
            // are left as they are.
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }

            // The CriAtom stays disabled while the ACF source is chosen and is enabled again only
            // after acfFile is set.
            criAtom.enabled = false;

            // Backslashes that Path.Combine may produce on Windows become forward slashes. A
            // downloaded ACF in persistent data is registered by full path and the component's
            // acfFile is cleared; otherwise the bundled file name is used.
            var path = Path.Combine(Application.persistentDataPath, "AdxProject.acf").Replace("\\", "/");
            if (File.Exists(path))
            {
                criAtom.acfFile = string.Empty;
                CriAtomEx.RegisterAcf(null, path);
            }
            else
            {
                criAtom.acfFile = "AdxProject.acf";
            }


            criAtom.enabled = true;





            // Only the Title and SE sheets are added at startup; other sheets, Bgm included, are
            // added with LoadFile or LoadCueSeet.
            LoadCueSeet(TitleSouceName);
            LoadCueSeet(SeSouceName);
            // Stored volumes are applied before isInit turns true.
            UpdateVolume();
            isInit = true;
        }

        /// <summary>
        /// Prefers a downloaded copy: for fileName "Voice01" it checks
        /// persistentDataPath/Voice01.acb and, if that exists, adds Voice01.acb and Voice01.awb
        /// from there; otherwise the bare names are used. Only the .acb is checked, the sheet is
        /// registered under fileName either way, and a sheet already added is left as it is.
        /// </summary>
        public void LoadFile(string fileName)
        {
            var path = Path.Combine(Application.persistentDataPath, fileName).Replace("\\", "/");
            if (File.Exists(path + ".acb"))
            {
                LoadCueSeet(fileName, path);
            }
            else
            {
                LoadCueSeet(fileName);
            }
        }

        /// <summary>
        /// ボイスタイプに対応するボイスを再生する
        /// </summary>
        /// <param name="voice"></param>
        public void PlayVoice(VoiceTypeEnum voice, string cueSheet)
        {
            // Each call sets this sheet's source volume from the stored voice volume before
            // playing; the source joins VoiceAtomSource only the first time.
            var cueSrouce = GetCueSrouce(cueSheet);
            cueSrouce.volume = PlayerPrefsManager.VoiceVolume;
            if (!VoiceAtomSource.Exists(x => x == cueSrouce))
            {
                VoiceAtomSource.Add(cueSrouce);
            }
            
            cueSrouce.Play(voice.ToString());
        }

        /// <summary>
        /// Unlike PlayVoice, this leaves the source volume unchanged. The returned stream emits
        /// once and completes after a fixed one second, whatever the cue length; it is a hot
        /// Subject, so a subscriber arriving after that second receives only completion.
        /// </summary>
        public IObservable<Unit> PlayVoiceAsObservable(VoiceTypeEnum voice, string cueSheet)
        {
            var cueSrouce = GetCueSrouce(cueSheet);
            if (!VoiceAtomSource.Exists(x => x == cueSrouce))
            {
                VoiceAtomSource.Add(cueSrouce);
            }
            cueSrouce.Play(voice.ToString());

            
            var playSubject = new Subject<Unit>();
            Observable.Timer(TimeSpan.FromSeconds(1)).First().Subscribe(_ =>
            {
                playSubject.OnNext(Unit.Default);
                playSubject.OnCompleted();
            });
            
            return playSubject.AsObservable();
        }


        /// <summary>
        /// Emits once and completes when the playback handle's status reaches Removed, polled every
        /// frame while the source exists, so callers can wait for the voice to end. It leaves the
        /// source volume unchanged, and a subscriber arriving after the voice has ended receives
        /// only completion.
        /// </summary>
        public IObservable<Unit> PlayVoiceWaitAsObservable(VoiceTypeEnum voice, string cueSheet)
        {
            var cueSrouce = GetCueSrouce(cueSheet);
            if (!VoiceAtomSource.Exists(x => x == cueSrouce))
            {
                VoiceAtomSource.Add(cueSrouce);
            }
            var callBack = cueSrouce.Play(voice.ToString());

            var playSubject = new Subject<Unit>();

            cueSrouce.ObserveEveryValueChanged(_ => callBack.status).SubscribeOn(Scheduler.ThreadPool).ObserveOnMainThread().Where(x => x == CriAtomExPlayback.Status.Removed).First().Subscribe(_ =>
            {
                playSubject.OnNext(Unit.Default);
                playSubject.OnCompleted();
            });

            return playSubject.AsObservable();
        }

        /// <summary>
        /// BGMを流す
        /// </summary>
        /// <param name="bgmName"></param>
        public void PlayBgm(BgmTypeEnum bgmName,  bool isloop = true)
        {
            PlayBgm(bgmName, isloop, BgmScouceName);
        }

        /// <summary>
        /// The cue parameter is a cue sheet name, not a cue: it selects the source, and loop is set
        /// on that source before Play.
        /// </summary>
        public void PlayBgm(BgmTypeEnum bgmName, bool isloop, string cue)
        {
            var src = GetCueSrouce(cue);

            src.loop = isloop;
            src.Play(bgmName.ToString());
        }

        public void BGMStop()
        {
            BGMStop(BgmScouceName);
        }

        /// <summary>
        /// Stop, pause and resume act on the whole source for the given sheet; for a sheet not seen
        /// before, GetCueSrouce first adds a new, empty source.
        /// </summary>
        public void BGMStop(string cue)
        {
            var src = GetCueSrouce(cue);

            src.Stop();
        }

        public void BGMPause()
        {
            BGMPause(BgmScouceName);
        }

        /// <summary>
        /// Pause(true) holds every playback on this source until BGMResume calls Pause(false).
        /// </summary>
        public void BGMPause(string cue)
        {
            var src = GetCueSrouce(cue);

            src.Pause(true);
        }

        public void BGMResume()
        {
            BGMResume(BgmScouceName);
        }

        public void BGMResume(string cue)
        {
            var src = GetCueSrouce(cue);

            src.Pause(false);
        }



        /// <summary>
        /// SEを再生する
        /// </summary>
        /// <param name="seType"></param>
        public CriAtomExPlayback PlaySe(SeTypeEnum seType)
        {
            // All sound effects share the source on the SE sheet. Loop is forced off on every call
            // because that source's loop flag persists between calls, and the returned playback
            // handle lets a caller stop or track just this one effect.
            var cueSrouce = GetCueSrouce(SeSouceName);
            cueSrouce.loop = false;
            return cueSrouce.Play(seType.ToString());
        }

        /// <summary>
        /// Returns the existing source for a sheet, or adds a new CriAtomSource component to this
        /// GameObject with cueSheet set to that name; the first PlaySe call creates the SE source
        /// and later calls reuse it. It does not check that the sheet was added.
        /// </summary>
        private CriAtomSource GetCueSrouce(string sheet)
        {
            if (_criAtomSources.ContainsKey(sheet))
            {
                return _criAtomSources[sheet];
            }
            else
            {
                var source = this.gameObject.AddComponent<CriAtomSource>();
                source.cueSheet = sheet;
                _criAtomSources.Add(sheet, source);
                return source;
            }
        }

        public void UnloadCueSeet(string text)
        {

            // The sheet is removed from CriAtom first; GetCueSrouce then yields its source, adding
            // one if none existed, and that component is destroyed and dropped from both
            // collections. Destroy takes effect at the end of the frame.
            CriAtom.RemoveCueSheet(text);
            var source = GetCueSrouce(text);
            Destroy(source);
            _criAtomSources.Remove(text);

            if (VoiceAtomSource.Exists(x => x == source))
            {
                VoiceAtomSource.Remove(source);
            }
        }

        public void LoadCueSeet(string text, string path = null)
        {
            // Does nothing when a sheet with this name is already added, so a later call with a
            // different path has no effect until UnloadCueSeet. Example: ("SE") adds SE.acb and
            // SE.awb; ("Voice01", "dir/Voice01") adds dir/Voice01.acb and dir/Voice01.awb.
            if (CriAtom.GetCueSheet(text) == null)
            {
                if (string.IsNullOrEmpty(path))
                {
                    CriAtom.AddCueSheet(text, string.Format("{0}.acb", text), string.Format("{0}.awb", text), null);
                }
                else
                {
                    CriAtom.AddCueSheet(text, string.Format("{0}.acb", path), string.Format("{0}.awb", path), null);
                }
            }

        }

        /// <summary>
        /// On pause, only sources that are playing get paused; on return, every paused source is
        /// resumed, including one that BGMPause paused before the app was suspended.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                foreach (var source in _criAtomSources)
                {
                    if (source.Value.status == CriAtomSource.Status.Playing)
                    {
                        source.Value.Pause(true);
                    }
                }
            }
            else
            {
                foreach (var source in _criAtomSources)
                {
                    if (source.Value.IsPaused())
                    {
                        source.Value.Pause(false);
                    }
                }
            }
        }

        /// <summary>
        /// Category volumes come from PlayerPrefsManager, so this must be called again after those
        /// settings change; BGM and VOICE are literal category names, while SE uses SeSouceName.
        /// </summary>
        public void UpdateVolume()
        {
            CriAtom.SetCategoryVolume("BGM", PlayerPrefsManager.BgmVolume);
            CriAtom.SetCategoryVolume(SeSouceName, PlayerPrefsManager.SeVolume);
            CriAtom.SetCategoryVolume("VOICE", PlayerPrefsManager.VoiceVolume);
        }
    }
}
