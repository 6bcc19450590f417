/*
 * Carries monthly-payment fields read from JSON. MonthlyAt is nullable, so a missing or null
 * "monthly_at" stays null instead of becoming DateTime.MinValue.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Revolve.ModelData.Abstract;

namespace Revolve.ModelData
{
    public class UserMonthlyPaymentModelData : ModelDataAbstract
    {
        #region Property
        /// <summary>月額課金取得日時</summary>
        [JsonProperty("monthly_at")]
        public DateTime? MonthlyAt;

        /// <summary>月額課金の有効期限</summary>
        [JsonProperty("monthly_payment")]
        public int MonthlyPayment;
        #endregion Property
    }
}
