/*
 * Wraps the player's own user data. It looks up the rank model on every call, and caches the main
 * card and title models for as long as their ids still match the data. It can also build a profile
 * model from the user's fields, and copy limits from a new rank model when the user ranks up.
 */
using Revolve.Models.Abstract;
using Revolve.ModelData;
using UnityEngine;

namespace Revolve.Models
{
    public class UserModel : ModelAbstract<UserModelData>
    {
        private CardModel _mainCardModel;
        private MasterTitleModel _titleModel;

        public UserModel()
        {
            
        }

        public void CreateUser()
        {
         
        }

        public UserRankModel GetUserRankModel()
        {
            // This is not cached, so each call queries the rank table again and may return null
            // when the rank is missing.
            return UserRankModel.GetUserRankModel(modelData.Rank);
        }

        public CardModel GetMainCardModel()
        {
            // The cached card is reused only while MainCardId is unchanged. A changed id triggers
            // a fresh lookup.
            if (_mainCardModel != null && _mainCardModel.ModelData.CardId == modelData.MainCardId) {
                return _mainCardModel;
            }

            _mainCardModel = CardModel.GetCardModel(modelData.MainCardId);

            return _mainCardModel;
        }

        public MasterTitleModel GetTitleModel()
        {
            // Same id-checked caching as the main card, keyed on TitleId.
            if (_titleModel != null && _titleModel.ModelData.TitleId == modelData.TitleId) {
                return _titleModel;
            }

            _titleModel = MasterTitleModel.GetModel(modelData.TitleId);

            return _titleModel;
        }

        public ProfileModel ToUserProfileData(int followState = 0)
        {
            // The profile is a snapshot built from a copy of the current fields, so later changes
            // to the user are not reflected in it.
            ProfileModelData data = new ProfileModelData(){
                PlayerId = this.modelData.PlayerId,
                Name = this.modelData.Name,
                Rank = this.modelData.Rank,
                PartnerId = this.modelData.PartnerId,
                TitleId = this.modelData.TitleId,
                MainCardId = this.modelData.MainCardId,
                LoginAt = System.DateTime.Now.ToString(),
            };
            ProfileModel model = data.ToModel<ProfileModel, ProfileModelData>();

            return model;
        }

        //ランクアップ
        public void RankUp(UserRankModel nextRank)
        {
            // Only the follow and deck limits are copied. The rank value itself is not changed
            // here.
            modelData.MaxFollowNum = nextRank.ModelData.MaxFollowNum;
            modelData.MaxDeckNum = nextRank.ModelData.MaxDeckNum;
        }

    }//class 
}//namespace
