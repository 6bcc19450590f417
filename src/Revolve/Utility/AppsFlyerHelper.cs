/*
 * Static helpers over the AppsFlyer SDK: Setup sets the dev key and app id, and each Send method
 * first tags the current player's id as the customer user id, then sends one rich event whose
 * values are all strings.
 */
using Revolve.Utility.MonoBehaviour;
using System.Collections.Generic;

namespace Revolve.Utility
{
    class AppsFlyerHelper
    {

        public static void Setup()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
        }


        public static void SendMissionClear(string content)
        {
            // The player id is read through OutGameDataContainer, so that container and its user
            // model must exist when an event is sent.
            AppsFlyer.setCustomerUserID(SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.UserModel.ModelData.PlayerId);

            var trackData = new Dictionary<string, string>();
            trackData.Add("af_description", content);
            AppsFlyer.trackRichEvent("af_achievement_unlocked", trackData);
        }

        public static void SendTutorialCompletion()
        {
            AppsFlyer.setCustomerUserID(SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.UserModel.ModelData.PlayerId);

            Dictionary<string, string> trackData = new Dictionary<string, string>();
            trackData.Add("af_success", "true");
            trackData.Add("af_content_id", "Revolve");
            AppsFlyer.trackRichEvent("af_tutorial_completion", trackData);
        }

        public static void SendPurchaseEvent(string contentId, string contentType, string price, string currency = "JPY")
        {
            // The currency code is always set to JPY; the currency argument only fills
            // af_currency.
            AppsFlyer.setCurrencyCode("JPY");
            AppsFlyer.setCustomerUserID(SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.UserModel.ModelData.PlayerId);

            var trackData = new Dictionary<string, string>();
            trackData.Add("af_content_id", contentId);
            trackData.Add("af_content_type", contentType);
            // The price goes in as the given string, unparsed.
            trackData.Add("af_revenue", price);
            trackData.Add("af_currency", currency);

            AppsFlyer.trackRichEvent("af_purchase", trackData);
        }

    }
}
