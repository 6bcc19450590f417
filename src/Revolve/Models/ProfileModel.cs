/*
 * Wraps profile data and resolves linked records on demand: the main card through MainCardId and
 * the title through TitleId. Each is cached after the first successful lookup.
 */
using System;

using Revolve.Utility;
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class ProfileModel : ModelAbstract<ProfileModelData>
	{
        CardModel _mainCardModel;

        MasterTitleModel _titleModel;

        public DateTime LoginAtDateTime
        {
            get
            {
                // Parsed again on every read through the base StringToDateTime helper.
                return this.StringToDateTime(modelData.LoginAt, false);
            }
        }


        public ProfileModel()
		{
		}

        public CardModel GetMainCardModel ()
        {
            // A null result from the lookup is not cached, so a missing card is queried again on
            // each call.
            if (this._mainCardModel != null) 
            {
                return this._mainCardModel;
            }
			this._mainCardModel = CardModel.GetCardModel (this.modelData.MainCardId);
            return this._mainCardModel;
        }

        public MasterTitleModel GetTitleModel ()
        {
            if (this._titleModel != null) 
            {
				return this._titleModel;
            }
			this._titleModel = MasterTitleModel.GetModel (this.modelData.TitleId);
			return this._titleModel;
        }
	}
}
