/*
 * Holds the user's state for one partner, such as medals and costume. New records are created from
 * the partner master data, with zero medals and the partner's default costume. The master model is
 * looked up lazily and then cached.
 */
using Revolve.Models.Abstract;
using Revolve.ModelData;
using UnityEngine;

namespace Revolve.Models
{
    public class UserPartnerModel : ModelAbstract<UserPartnerModelData>
    {
        private PartnerDataModel _masterModel;

        public UserPartnerModel()
        {
            
        }

        //初期データ作成
        public static UserPartnerModel CreateDefaultData(string partnerId) {
            PartnerDataModel masterModel = PartnerDataModel.GetPartner(partnerId);

            UserPartnerModelData data = new UserPartnerModelData();
            // The id is taken from the master row rather than the argument, so both come from the
            // same record.
            data.PartnerId = masterModel.ModelData.PartnerId;
            data.Medal = 0;
            data.CostumeId = masterModel.ModelData.DefaultCostumeId;

            return data.ToModel<UserPartnerModel, UserPartnerModelData>();
        }

        public PartnerDataModel GetPartnerMasterModel()
        {
            // Once loaded, the master is never checked against PartnerId again. A null result is
            // retried on the next call.
            if (_masterModel != null) {
                return _masterModel;
            }

            _masterModel = PartnerDataModel.GetPartner(modelData.PartnerId);

            return _masterModel;
        }

        //メダル数を増やす
        public void AddMedal(int amount) {
            // Negative amounts lower the count, and there is no bounds check.
            modelData.Medal += amount;
        }

    }//class 
}//namespace
