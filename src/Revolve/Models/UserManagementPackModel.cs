/*
 * Model wrapper for user management pack data, with no behavior beyond its base class.
 */
using Revolve.Models.Abstract;
using Revolve.ModelData;

namespace Revolve.Models
{
    public class UserManagementPackModel : ModelAbstract<UserManagementPackModelData>
    {
        public UserManagementPackModel()
        {
            
        }
    }//class 
}//namespace
