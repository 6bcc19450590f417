/*
 * Model wrapper for user drop effect data, with no behavior beyond its base class.
 */
using Revolve.Models.Abstract;
using Revolve.ModelData;

namespace Revolve.Models
{
    public class UserDropEffectModel : ModelAbstract<UserDropEffectModelData>
    {
        public UserDropEffectModel()
        {
            
        }
    }//class 
}//namespace
