/*
 * Model wrapper for user exchange data, with no behavior beyond its base class.
 */
using Revolve.Models.Abstract;
using Revolve.ModelData;

namespace Revolve.Models
{
    public class UserExchangeModel : ModelAbstract<UserExchangeModelData>
    {
        public UserExchangeModel()
        {
            
        }
    }//class 
}//namespace
