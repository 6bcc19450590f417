/*
 * Wraps Unity PlayerPrefs keys for saved login, settings and download cache values. Login and
 * progress keys get a suffix from GetEnvString, so each server environment keeps its own copy. The
 * volume, battle display, quality, download hash, master version and last environment keys are
 * shared across environments. Booleans are stored as the integers 1 and 0, and getters return
 * fixed defaults when a key is missing. DeleteCacheData resets the download and version entries
 * back to those defaults.
 */
using Revolve.ApiModels;
using UnityEngine;

namespace Revolve.Utility
{
    public class PlayerPrefsManager
    {
        /// <summary>
        /// These are base key names, and most are joined with the environment suffix before use, so
        /// the stored key differs from the constant; for example, loginId becomes loginId_staging
        /// under Staging.
        /// </summary>
        public const string PrefsLoginId = "loginId";
        public const string PrefsPassCode = "passCode";
        public const string PrefsPlayerId = "playerId";
        public const string PrefsTransferCode = "transferCode";
        public const string PrefsInfoLastReadDate = "infoReadDate";
        public const string PrefsCurrentDeckId = "currentDeckId";
        public const string PrefsUserName = "userName";
        public const string PrefsTutorialState = "tutorialState";
        public const string PrefsCardSortOption = "cardSortOption";
        public const string PrefsAdvVersion = "advVersion";
        public const string PrefsBgmVolume = "BgmVolume";
        public const string PrefsSeVolume = "SeVolume";
        public const string PrefsVoiceVolume = "VoiceVolume";
        public const string PrefsBattleTurnEndCheck = "BattleTurnEndCheck";
        public const string PrefsBattleShowCutIn = "BattleShowCutIn";
        public const string PrefsBattleShowLegend = "BattleShowLegend";
        public const string PrefsBattleShowEmotion = "BattleShowEmotion";
        public const string PrefsHighQualityMode = "HighQualityMode";
        public const string PrefsInitializeDataVersionSound = "InitializeDataVersionSound";
        public const string PrefsDlTargetHashCode = "dlTargetHashCode";
        public const string PrefsMasterVersion = "masterVersion";
        public const string PrefsLastEnvironment = "lastEnvironment";
        public const string PrefsFirstMypageTransition = "firstMypageTransition";


        /// <summary>
        /// Returns the suffix appended to environment-scoped keys. Any access type other than
        /// Develop, Stable and Staging gives an empty suffix, so those builds use the bare key
        /// names.
        /// </summary>
        public static string GetEnvString()
        {
            switch (UriMapper.AccessType)
            {
                case UriMapper.AccessTypes.Develop:
                    return "_develop";
                case UriMapper.AccessTypes.Stable:
                    return "_stable";
                case UriMapper.AccessTypes.Staging:
                    return "_staging";
                default:
                    return "";
            }
        }

        /// <summary>
        /// A missing login id reads as -1, while a missing deck id reads as 1, and sort option and
        /// tutorial state read as 0.
        /// </summary>
        public static int LoginId { get { return PlayerPrefs.GetInt(PrefsLoginId + GetEnvString(), -1); } }
        public static string PassCode { get { return PlayerPrefs.GetString(PrefsPassCode + GetEnvString()); } }
        public static string PlayerId { get { return PlayerPrefs.GetString(PrefsPlayerId + GetEnvString()); } }
        public static string TransferCode { get { return PlayerPrefs.GetString(PrefsTransferCode + GetEnvString()); } }
        /// <summary>
        /// SetInfoLastReadDate stores this text in the s pattern yyyy-MM-ddTHH:mm:ss, and
        /// TimeConverter parses it back. An unset key passes an empty string to that parser.
        /// </summary>
        public static System.DateTime InfoLastReadDate { get { return TimeConverter.StringToDateTime(PlayerPrefs.GetString(PrefsInfoLastReadDate + GetEnvString()), true); } }
        public static int CurrentDeckId { get { return PlayerPrefs.GetInt(PrefsCurrentDeckId + GetEnvString(), 1); } }
        public static int CardSortOption { get { return PlayerPrefs.GetInt(PrefsCardSortOption + GetEnvString(), 0); } }
        public static string UserName { get { return PlayerPrefs.GetString(PrefsUserName + GetEnvString(), string.Empty); } }
        public static int TutorialState { get { return PlayerPrefs.GetInt(PrefsTutorialState + GetEnvString(), 0); } }
        /// <summary>
        /// The adv version defaults to the string 0 when nothing is stored.
        /// </summary>
        public static string AdvVerSion { get { return PlayerPrefs.GetString(PrefsAdvVersion + GetEnvString(), "0"); } }
        public static float SeVolume
        {
            // Volumes are shared across environments and default to full volume, 1.0, when unset.
            get { return PlayerPrefs.GetFloat(PrefsSeVolume, 1.0f); }
            set { PlayerPrefs.SetFloat(PrefsSeVolume, value); }
        }
        public static float BgmVolume
        {
            get { return PlayerPrefs.GetFloat(PrefsBgmVolume, 1.0f); }
            set { PlayerPrefs.SetFloat(PrefsBgmVolume, value); }
        }
        public static float VoiceVolume
        {
            get { return PlayerPrefs.GetFloat(PrefsVoiceVolume, 1.0f); }
            set { PlayerPrefs.SetFloat(PrefsVoiceVolume, value); }
        }
        public static bool BattleTurnEndCheck
        {
            // Only a stored 1 reads as true. This toggle defaults to off, while the cut-in, legend
            // and emotion toggles below default to on.
            get { return PlayerPrefs.GetInt(PrefsBattleTurnEndCheck, 0) == 1; }
            set { PlayerPrefs.SetInt(PrefsBattleTurnEndCheck, value ? 1 : 0); }
        }
        public static bool BattleShowCutIn
        {
            get { return PlayerPrefs.GetInt(PrefsBattleShowCutIn, 1) == 1; }
            set { PlayerPrefs.SetInt(PrefsBattleShowCutIn, value ? 1 : 0); }
        }
        public static bool BattleShowLegend
        {
            get { return PlayerPrefs.GetInt(PrefsBattleShowLegend, 1) == 1; }
            set { PlayerPrefs.SetInt(PrefsBattleShowLegend, value ? 1 : 0); }
        }
        public static bool BattleShowEmotion
        {
            get { return PlayerPrefs.GetInt(PrefsBattleShowEmotion, 1) == 1; }
            set { PlayerPrefs.SetInt(PrefsBattleShowEmotion, value ? 1 : 0); }
        }
        public static bool GameHighQualityMode
        {
            // High quality mode defaults to off and is shared across environments.
            get { return PlayerPrefs.GetInt(PrefsHighQualityMode, 0) == 1; }
            set { PlayerPrefs.SetInt(PrefsHighQualityMode, value ? 1 : 0); }
        }
        public static string InitializeDataVersionSound
        {
            // The sound data version is environment-scoped and reads as an empty string until set.
            get { return PlayerPrefs.GetString(PrefsInitializeDataVersionSound + GetEnvString(), string.Empty); }
            set { PlayerPrefs.SetString(PrefsInitializeDataVersionSound + GetEnvString(), value); }
        }


        public static void SetLoginId(int loginId)
        {
            PlayerPrefs.SetInt(PrefsLoginId + GetEnvString(), loginId);
        }

        public static void SetPassCode(string passCode)
        {
            PlayerPrefs.SetString(PrefsPassCode + GetEnvString(), passCode);
        }

        public static void SetPlayerId(string playerId)
        {
            PlayerPrefs.SetString(PrefsPlayerId + GetEnvString(), playerId);
        }

        public static void SetTransferCode(string transferCode)
        {
            PlayerPrefs.SetString(PrefsTransferCode + GetEnvString(), transferCode);
        }

        public static void DeleteTransferCode()
        {
            // Removes only the current environment's transfer code; other environments keep
            // theirs.
            PlayerPrefs.DeleteKey(PrefsTransferCode + GetEnvString());
        }

        public static void SetInfoLastReadDate(System.DateTime infoLastReadDate)
        {
            // Stored as text in the s format, which keeps whole seconds and drops fractional
            // seconds and any offset.
            PlayerPrefs.SetString(PrefsInfoLastReadDate + GetEnvString(), infoLastReadDate.ToString("s"));
        }

        public static void SetCurrentDeckId(int deckId)
        {
            PlayerPrefs.SetInt(PrefsCurrentDeckId + GetEnvString(), deckId);
        }

        public static void SetCardSortOption(int option)
        {
            PlayerPrefs.SetInt(PrefsCardSortOption + GetEnvString(), option);
        }

        public static int DlTargetHashCode
        {
            // The download hash is not environment-scoped, and 0 is both the unset value and the
            // value DeleteCacheData restores.
            get { return PlayerPrefs.GetInt(PrefsDlTargetHashCode, 0); }
            set { PlayerPrefs.SetInt(PrefsDlTargetHashCode, value); }
        }

        public static void SetUserName(string name)
        {
            PlayerPrefs.SetString(PrefsUserName + GetEnvString(), name);
        }

        public static void SetTutorialState(int tutorialState)
        {
            PlayerPrefs.SetInt(PrefsTutorialState + GetEnvString(), tutorialState);
        }

        public static void SetAdvVersion(string advVersion)
        {
            PlayerPrefs.SetString(PrefsAdvVersion + GetEnvString(), advVersion);
        }

        public static string MasterVersion
        {
            // The master version is kept as a string and defaults to -1 when unset.
            get { return PlayerPrefs.GetString(PrefsMasterVersion, "-1"); }
            set { PlayerPrefs.SetString(PrefsMasterVersion, value); }
        }

        public static string LastEnvironmentUrl
        {
            // Stored under the lastEnvironment key, shared across environments, and empty when
            // unset.
            get { return PlayerPrefs.GetString(PrefsLastEnvironment, string.Empty); }
            set { PlayerPrefs.SetString(PrefsLastEnvironment, value); }
        }

        public static int FirstMypageTransition
        {
            // Unlike the other cache entries, this key is environment-scoped, so DeleteCacheData
            // resets it only for the current access type.
            get { return PlayerPrefs.GetInt(PrefsFirstMypageTransition + GetEnvString(), 0); }
            set { PlayerPrefs.SetInt(PrefsFirstMypageTransition + GetEnvString(), value); }
        }


        public static void DeleteCacheData()
        {
            // Each assignment writes the same value the matching getter returns for a missing key,
            // so after this call the four entries read as if never set, though their keys still
            // exist.
            DlTargetHashCode = 0;
            LastEnvironmentUrl = string.Empty;
            MasterVersion = "-1";
            FirstMypageTransition = 0;
        }
    }
}
