namespace Revolve.ApiModels
{
    /// <summary>
    /// Holds relative API paths and builds full URLs from base addresses read at run time.
    /// </summary>
    public static class UriMapper
    {

        /// <summary>
        /// Names of server environments. AccessType defaults to Release.
        /// </summary>
        public enum AccessTypes
        {
            Develop,
            Stable,
            Staging,
            Review,
            Release
        }

        /// <summary>
        /// 開発アドレス。ローデータのリリースは絶対ダメ
        /// </summary>
        public const string DevelopDomain = "http://dev.api.example/";
        /// <summary>
        /// UriToUrl and ResourceUriToUrl do not read this value.
        /// </summary>
        public static AccessTypes AccessType = AccessTypes.Release;
        /// <summary>
        /// UriToUrl and ResourceUriToUrl do not read this value.
        /// </summary>
        public static string StubDomain = "http://stub.api.example/";
        /// <summary>
        /// UriToUrl and ResourceUriToUrl do not read this value. The base they use comes from
        /// InitializeDataContainer.urlApi.
        /// </summary>
        public static string MainDomain = "http://dev.api.example/";
        /// <summary>
        /// Joins the base and the path as plain strings with no separator added. For example, base
        /// "X/" and "card/list" give "X/card/list", so the base must end with "/".
        /// </summary>
        public static string UriToUrl(string uri)
        {
            // Needs the InitializeDataContainer singleton to be loaded with urlApi before the
            // first API call.
            var ApiuUri = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.InitializeDataContainer>.Instance.urlApi;
            return  ApiuUri+ uri;
        }

        /// <summary>
        /// Same joining rule as UriToUrl, but uses urlResource, which serves the html pages and
        /// tips.json.
        /// </summary>
        public static string ResourceUriToUrl(string uri)
        {
            var ApiuUri = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.InitializeDataContainer>.Instance.urlResource;
            return  ApiuUri+ uri;
        }

        /// <summary>
        /// アカウント作成 POST
        /// </summary>
        public const string AccountCreate = "account/create";
        /// <summary>
        /// アカウントログイン（引き継ぎコード発行） POST
        /// </summary>
        public const string AccountLogin = "account/login";
        /// <summary>
        /// 遊び方受講完了登録 POST
        /// </summary>
        public const string AccountChangeTutorialState = "account/tutorial_state";

        /// <summary>
        /// カードマスタ一覧 GET
        /// </summary>
        public const string UserCardList = "user/card_list";

        /// <summary>
        /// トップ画面 取得 GET
        /// </summary>
        public const string UserProfile = "main/main";

        /// <summary>
        /// ユーザー情報 取得 GET
        /// </summary>
        public const string MyPage = "main/interval";

        /// <summary>
        /// タイトル変更 POST
        /// </summary>
        public const string UserTitleChange = "user/title_change";

        /// <summary>
        /// 名前変更 POST
        /// </summary>
        public const string UserNameChange = "user/name_change";

        /// <summary>
        /// プレゼント一覧取得 GET
        /// </summary>
        public const string UserPresentList = "user/present_list";
        /// <summary>
        /// プレゼント個別削除 POST
        /// </summary>
        public const string UserPresentDelete = "user/present_delete";
        /// <summary>
        /// プレゼント個別受け取り POST
        /// </summary>
        public const string UserPresentReceive = "user/present_receipt";
        /// <summary>
        /// プレゼント個別保存 POST
        /// </summary>
        public const string UserPresentLock = "user/present_lock";

        /// <summary>
        /// 履歴 取得 GET
        /// </summary>
        public const string UserHistory = "user/menu";

        /// <summary>
        /// お知らせ一覧 GET
        /// </summary>
        public const string MasterInformationList = "user/information_list";

        /// <summary>
        /// カード一覧 GET
        /// </summary>
        public const string CardList = "card/list";

        /// <summary>
        /// デッキ一覧 GET
        /// </summary>
        public const string DeckListInfo = "deck/list";

        /// <summary>
        /// デッキ編集（編集したデッキのみ）（デッキリーダー変更除く） POST
        /// </summary>
        public const string DeckEdit = "deck/edit";

        /// <summary>
        /// デッキ名編集 POST
        /// </summary>
        public const string DeckNameEdit = "deck/name_change";

        /// <summary>
        /// デッキリーダー変更 POST
        /// </summary>
        public const string DeckChangeLeader = "deck/leader_card_change";

        /// <summary>
        /// カード売却 POST
        /// </summary>
        public const string CardSell = "card/sell";

        /// <summary>
        /// クラフトポイント交換 POST
        /// </summary>
        public const string ToCarftPoint = "card/analysis";

        /// <summary>
        /// クラフト POST
        /// </summary>
        public const string Carft = "card/creating";

        /// <summary>
        /// カード進化 POST
        /// </summary>
        public const string Evolution = "card/evolution";

        /// <summary>
        /// ミッション報酬の受け取り POST
        /// </summary>
        public const string MissionReceive = "mission/receive";

        /// <summary>
        /// クエスト開始 POST
        /// </summary>
        public const string QuestStart = "quest/quest_start";

        /// <summary>
        /// クエストコンティニュー POST
        /// </summary>
        public const string QuestContinue = "quest/quest_continue";

        /// <summary>
        /// クエスト終了 POST
        /// </summary>
        public const string QuestFinish = "quest/quest_finish";

        /// <summary>
        /// プレイヤーIDからユーザの検索 POST
        /// </summary>
        public const string SearchByPlayerId = "friend/follow_search";

        /// <summary>
        /// 相互フォローリスト取得 GET
        /// </summary>
        public const string EachFollowList = "friend/mutual_follower_list";

        /// <summary>
        /// フォローリスト取得 GET
        /// </summary>
        public const string FollowList = "friend/follow_list";

        /// <summary>
        /// フォロワーリスト取得 GET
        /// </summary>
        public const string FollowerList = "friend/follower_list";

        /// <summary>
        /// フォロー POST
        /// </summary>
        public const string Follow = "friend/follow_request";

        /// <summary>
        /// フォロー削除 POST
        /// </summary>
        public const string UnFollow = "friend/follow_delete";

        /// <summary>
        /// 協力対戦 ルーム作成 POST
        /// </summary>
        public const string RoomCreate = "room/create_room";

        /// <summary>
        /// 協力対戦 ルームホストスタート通知 POST
        /// </summary>
        public const string RoomStartHost = "room/host_start";

        /// <summary>
        /// 協力対戦 ルームゲストスタート通知 POST
        /// </summary>
        public const string RoomStartGuest = "room/guest_start";

        /// <summary>
        /// 協力対戦 結果送信 POST
        /// </summary>
        public const string RoomEnd = "room/multi_result";

        /// <summary>
        /// マスタ一括通知（アップデート） GET
        /// </summary>
        public const string MasterAll = "master/master";

        /// <summary>
        /// パートナー変更 POST
        /// </summary>
        public const string PartnerChange = "partner/partner_change";

        /// <summary>
        /// コスチューム変更 POST
        /// </summary>
        public const string CostumeChange = "partner/costume_change";

        /// <summary>
        /// メダル変更 POST
        /// </summary>
        public const string MedalChange = "partner/medal_change";

        /// <summary>
        /// パック情報 取得 GET
        /// </summary>
        public const string ShopPack = "shop/pack";
        /// <summary>
        /// 商品購入 POST
        /// </summary>
        public const string ShopPurchase = "shop/purchase";

        /// <summary>
        /// 引き継ぎコード発行処理 POST
        /// </summary>
        public const string TransferIssue = "user/get_takeover_code";
        /// <summary>
        /// 引き継ぎ POST
        /// </summary>
        public const string TransferUser = "account/takeover";

        /// <summary>
        /// The paths below are resources. Pass them to ResourceUriToUrl, not UriToUrl.
        /// </summary>
        public const string ResourceUserPolicy = "html/contract.html";
        public const string ResourceFunds = "html/funds.html";
        public const string ResourcePrivacy = "html/privacy.html";
        public const string ResourceLegalDescription = "html/ordinances.html";
        public const string ResourceCopyright = "html/copyright.html";


        /// <summary>
        /// 遊び方リソースのURI
        /// </summary>
        public const string TipsUri = "tips.json";
    }
}
