/*
 * Holds the setup for one battle in a singleton. Callers fill it before a battle through the Set
 * methods and public fields, and battle code reads the same instance back through the read-only
 * properties. Decks, partners, field data and drop lists are stored by reference, so later edits
 * to a passed list show through the properties. Nothing here validates or resets values, so data
 * from a previous battle stays until it is overwritten.
 */
using Revolve.ApiModels;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using System.Collections.Generic;
using UniRx;
using System;
using UnityEngine;

namespace Revolve.DataContainer
{
    /// <summary>
    /// Plain holder for one side's identity. SetUserData and SetEnemyData fill only UserId, so
    /// PartnerCostumeId and UserName stay null until assigned directly.
    /// </summary>
    public class BattleUserDataModel
    {
        /// <summary>ユーザーID</summary>
        public int UserId = 0;

        /// <summary>パートナーのコスチュームID</summary>
        public string PartnerCostumeId;

        /// <summary>ユーザー名</summary>
        public string UserName;
    }

    /// <summary>
    /// Background and BGM names for the battle; both stay null unless set.
    /// </summary>
    public class BattleFieldDataModel
    {
        /// <summary>フィールド（背景）／バトル</summary>
        public string Bg;

        /// <summary>BGM</summary>
        public string Bgm;
    }

    /// <summary>
    /// バトルで使用する静的データを持つシングルトンクラス
    /// </summary>
    public class BattleDataContainer
        : SingletonMonoBehaviour<BattleDataContainer>
    {
        /// <summary>バトルのモード</summary>
        public enum BattleModeEnum
        {
            /// <summary>シングル</summary>
            Single,

            /// <summary>部屋対戦</summary>
            Room,

            /// <summary>フリーマッチ </summary>
            FreeMatch,

            /// <summary>ランクマッチ </summary>
            RankMatch,

            /// <summary>チュートリアル </summary>
            Tutorial,
        }

        /// <summary>思考開始時のリーダーカードID</summary>
        public string UserLeaderCardId = string.Empty;

        /// <summary>思考開始時のリーダーカードID</summary>
        public string EnemyLeaderCardId = string.Empty;

        /// <summary>ユーザーデッキのカードモデルリスト</summary>
        private List<CardModel> userDeckCardList = null;

        /// <summary>思考デッキのカードモデルリスト</summary>
        private List<CardModel> enemyDeckCardList = null;
        
        /// <summary>ターン制限数</summary>
        public int LimitTurn = 0;

        /// <summary>Speed判定になるターン数</summary>
        public int SpeedClearTurn = 0;

        /// <summary>デフォルト最大ライフ数</summary>
        public int PlayerLifePoint = 0;

        /// <summary>デフォルト最大ライフ数</summary>
        public int EnemyLifePoint = 0;

        /// <summary>パートナーデータ</summary>
        private PartnerDataModel partnerData;
        /// <summary>
        /// The opponent's partner, set through SetEnemyPartnerData and null until then.
        /// </summary>
        private PartnerDataModel enemyPartnerData;

        /// <summary>バトルフィールドデータ</summary>
        private BattleFieldDataModel battleFieldData = null;

        /// <summary>ドロップモデルリスト</summary>
        private List<UserDropEffectModel> dropEffectList;

        /// <summary>コンティニュー後のプレイヤーライフ値</summary>
        public int ContinuePlayerLifePoint = 0;

        /// <summary>コンティニュー回数</summary>
        public int ContinueCount = 0;

        /// <summary>コンティニュー後の敵ライフ値</summary>
        public int ContinueEnemyLifePoint = 0;

        /// <summary>バトル継続可能(プレイヤーは極大魔法剣を使用する必要があるので)</summary>
        public bool IsContinuable = false;

        /// <summary>
        /// Both shuffle flags default to true. They are only stored here; this class shuffles
        /// nothing itself.
        /// </summary>
        public bool IsUserShuffle = true;

        public bool IsEnemyShuffle = true;

        /// <summary>
        /// Null until a caller assigns a list. Each entry pairs a string with an untyped object
        /// value.
        /// </summary>
        public List<Tuple<string,object>> BattleLogDataList = null;

        /// <summary>
        /// ユーザデータモデル
        /// </summary>
        public BattleUserDataModel UserData
        {
            // The private setter means UserData can only be replaced through SetUserData.
            get;
            private set;
        }

        public void SetUserData(int id)
        {
            // A fresh model is built on every call, so anyone holding the previous
            // BattleUserDataModel keeps the old object and its UserId.
            BattleUserDataModel data = new BattleUserDataModel();
            data.UserId = id;

            UserData = data;
        }
        /// <summary>
        /// エネミーデータモデル
        /// </summary>
        public BattleUserDataModel EnemyData
        {
            get;
            private set;
        }

        public void SetEnemyData(int id)
        {
            // Same as SetUserData, but for the opponent's side.
            BattleUserDataModel data = new BattleUserDataModel();
            data.UserId = id;

            EnemyData = data;
        }

        /// <summary>
        /// ユーザーデッキのカードモデルリスト
        /// </summary>
        public List<CardModel> UserDeckCardList
        {
            // Returns the stored list itself, not a copy. It is null until SetUserDeckCardList
            // runs.
            get { return userDeckCardList; }
        }

        /// <summary>
        /// 思考デッキのカードモデルリスト
        /// </summary>
        public List<CardModel> EnemyDeckCardList
        {
            // Returns the stored list itself, not a copy. It is null until SetEnemyDeckCardList
            // runs.
            get { return enemyDeckCardList; }
        }

        /// <summary>
        /// パートナーデータ
        /// </summary>
        public PartnerDataModel PartnerData
        {
            get { return partnerData; }
        }

        public PartnerDataModel EnemyPartnerData
        {
            get { return enemyPartnerData; }
        }

        /// <summary>
        /// バトルフィールドデータ
        /// </summary>
        public BattleFieldDataModel BattleFieldData
        {
            get { return battleFieldData; }
        }

        public List<UserDropEffectModel> DropEffectList
        {
            get { return dropEffectList; }
        }

        /// <summary>
        /// バトルモードの保存
        /// </summary>
        public BattleModeEnum BattleMode { get; set; }
        /// <summary>
        /// BattleMode is an auto-property, so it reads as Single, the first enum member, until it
        /// is assigned.
        /// </summary>
        public GameEngine.ControllerType Controller { get; set; }

        /// <summary>
        /// ユーザーデッキのカードモデルリストの保存
        /// </summary>
        public void SetUserDeckCardList(List<CardModel> cardList)
        {
            // Null is accepted and simply clears the stored deck.
            userDeckCardList = cardList;
        }

        /// <summary>
        /// 思考デッキのカードモデルリストの保存
        /// </summary>
        public void SetEnemyDeckCardList(List<CardModel> cardList)
        {
            this.enemyDeckCardList = cardList;
        }

        /// <summary>
        /// パートナーデータの保存
        /// </summary>
        public void SetPartnerData(PartnerDataModel partner)
        {
            this.partnerData = partner;
        }

        /// <summary>
        /// エネミーパートナーデータの保存
        /// </summary>
        public void SetEnemyPartnerData(PartnerDataModel enemyPartnerData)
        {
            this.enemyPartnerData = enemyPartnerData;
        }

        /// <summary>
        /// バトルフィールドデータ
        /// </summary>
        public void SetBattleFieldData(BattleFieldDataModel field)
        {
            this.battleFieldData = field;
        }
		
		/// <summary>
        /// ドロップモデルリスト
        /// </summary>
        public void SetDropEffectList(List<UserDropEffectModel> drop)
        {
            // The caller keeps ownership of this list; it is neither copied nor checked for null.
            this.dropEffectList = drop;
        }

    }//class
}//namespace
