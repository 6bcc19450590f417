using Revolve.ApiModels;
using UnityEngine;

namespace Revolve.Config
{
    /// <summary>
    /// クライアント用の設定
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 開発環境用NodeURL
        /// </summary>
        public const string DevelopNodeUrl = "http://dev-node.example:3000/socket.io/";

        /// <summary>
        /// StaubNodeURL
        /// </summary>
        public const string StubNodeUrl = "http://dev-node.example:3000/socket.io/";

        /// <summary>
        /// 本番環境用NodeURL
        /// </summary>
        public const string MainNodeUrl = "http://dev-node.example:3000/socket.io/";

        /// <summary>
        /// 開発環境用ドメイン
        /// </summary>
        public const string DevelopDomain = "http://dev-app.example/";

        /// <summary>
        /// 開発環境用ドメイン
        /// </summary>
        public const string StubDomain = "http://stab-app.example/";

        /// <summary>
        /// 本番環境用ドメイン
        /// </summary>
        public const string MainDomain = "http://dev-app.example/";

        /// <summary>
        /// プレイヤーIdの桁数
        /// </summary>
        public const int PlayerIdLength = 9;

        //マルチバトル
        /// <summary>
        /// ライフ
        /// </summary>
        public const int MultiBattleLifePoint = 8000;

        /// <summary>
        /// MAXターン
        /// </summary>
        public const int MultiBattleLimitTurn = 25;

        /// <summary>
        /// サーバーエラー時の表示メッセージ
        /// ServerStatus 500系エラー
        /// </summary>

        public const string ServerErrorMessage = "予期せぬエラーが発生しました。";

        /// <summary>
        /// サーバーTimeOutエラー時の表示メッセージ
        /// </summary>
        public const string TimeOutErrorMessage = "通信に失敗しました。";

        /// <summary>
        /// アイテム名称カード
        /// </summary>
        public const string ItemTypeCard = "card";

        /// <summary>
        /// アイテム名称パートナー
        /// </summary>
        public const string ItemTypePatner = "partner";

        /// <summary>
        /// アイテム名称コスチューム
        /// </summary>
        public const string ItemTypeCostume = "costume";

        /// <summary>
        /// アイテム名称シナリオ
        /// </summary>
        public const string ItemTypeScenario = "scenario";

        /// <summary>
        /// アイテム名称アイテム
        /// </summary>
        public const string ItemTypeItem = "item";

        /// <summary>
        /// アイテム名称ゴールド
        /// </summary>
        public const string ItemTypeGold = "gold";

        /// <summary>
        /// Item type strings are compared with server values, so they must match the server's
        /// spelling exactly.
        /// </summary>
        public const string ItemTypeCraftPoint = "ether";
        
        public const string ItemTypeMedal = "medal";

        /// <summary>
        /// 無償ダイヤ
        /// </summary>
        public const string ItemTypeStoneFree = "gem_free";

        /// <summary>
        /// 有償ダイヤ
        /// </summary>
        public const string ItemTypeStonePayment = "gem_payment";

        /// <summary>
        /// タイトル
        /// </summary>
        public const string ItemTypeTitle = "title";

        /// <summary>
        /// 1 : 炎,赤のパートナーアイテムID
        /// </summary>
        public const string FireItemId = "item_001";
        /// <summary>
        /// 2 : 水,青のパートナーアイテムID
        /// </summary>
        public const string WaterItemId = "item_002";
        /// <summary>
        /// 3 : 岩,緑のパートナーアイテムID
        /// </summary>
        public const string EarthItemId = "item_003";
        /// <summary>
        /// 4 : 風,黄のパートナーアイテムID
        /// </summary>
        public const string WindItemId = "item_004";
        /// <summary>
        /// 5 : 光,白のパートナーアイテムID
        /// </summary>
        public const string LightItemId = "item_005";
        /// <summary>
        /// 6 : 闇,黒のパートナーアイテムID
        /// </summary>
        public const string DarkItemId = "item_006";

        /// <summary>
        /// Default name text used where no user name is set.
        /// </summary>
        public const string DefaultUserName = "ミナト";

        public const string MyPageBgName = "bg_007";

        public const string OfficialWebsiteUrl = "https://www.official-site.example/";

        public const string SupportsiteUrl = "https://www.official-site.example/support/";

        /// <summary>
        /// チュートリアルState : ダミーデッキ取得
        /// </summary>
        public const int TutorialStateTutorialDataLoad = 1;

        /// <summary>
        /// チュートリアルState : ADVスタート
        /// </summary>
        public const int TutorialStateAdvStart = 2;

        /// <summary>
        /// チュートリアルState : バトル終了（勝利）
        /// </summary>
        public const int TutorialStateBattleEnd = 3;

        /// <summary>
        /// チュートリアルState : ADV終了
        /// </summary>
        public const int TutorialStateAdvEnd = 4;

        /// <summary>
        /// チュートリアルState : ダミーデッキクリア
        /// </summary>
        public const int TutorialStateFinish = 200;

        //チュートリアルのID
        public const string TutorialQuestId = "story1_0";

        //クエストの遊び方:チュートリアル
        public const int QuestPlayModeTutorial = 1;

        /// <summary>
        /// UriMapperにより取得したServerURL
        /// </summary>
        public static string NodeUrl
        {
            // Chooses the socket endpoint from UriMapper.AccessType; any access type not listed
            // falls back to the development URL.
            get
            {
                switch (UriMapper.AccessType)
                {
                    case UriMapper.AccessTypes.Develop:
                        return DevelopNodeUrl;

                    case UriMapper.AccessTypes.Stable:
                        return StubNodeUrl;

                    case UriMapper.AccessTypes.Release:
                        return MainNodeUrl;

                    default:
                        return DevelopNodeUrl;
                }
            }
        }

        /// <summary>
        /// お知らせのカテゴリ名
        /// </summary>
        public static string GetInfoCategoryName(int num)
        {
            // Category numbers outside 1 to 4 all map to the catch-all label.
            switch (num)
            {
                case 1:
                    return "重要";

                case 2:
                    return "メンテナンス";

                case 3:
                    return "アップデート";

                case 4:
                    return "イベント";

                default:
                    return "その他";
            }
        }

        /// <summary>
        /// Purchase limits are in currency units per age bracket.
        /// </summary>
        public class ShopConfig
        {
            /// <summary>
            /// 未成年 ~16歳
            /// </summary>
            public const int PurchaseLimit_Under16 = 5000;

            /// <summary>
            /// 未成年 17~20歳
            /// </summary>
            public const int PurchaseLimit_Under20 = 20000;

            /// <summary>
            /// ApiKey
            /// </summary>
            public const string ApiKey = "YOUR_STORE_PUBLIC_KEY";
        }

        /// <summary>
        /// Hours before normal missions restart; this is a mutable static, not a constant, so it
        /// can be changed at runtime.
        /// </summary>
        public static class Mission
        {
            /// <summary>
            /// Shared across all scenes for the life of the process.
            /// </summary>
            public static int NormalMissionRestartHours = 13;
        }
    }
}
