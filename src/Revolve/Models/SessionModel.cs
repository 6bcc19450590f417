/*
 * Builds HTTP request headers that carry the session id from the model data and the master data
 * version stored in PlayerPrefsManager.
 */
using Revolve.Models.Abstract;
using Revolve.ModelData;
using Revolve.Utility;

namespace Revolve.Models
{
    public class SessionModel : ModelAbstract<SessionModelData>
    {
        public const string headerSessionIdKey = "X-SESSION-ID";
        public const string headerMasterVersionKey = "X-Master-Version";

        public SessionModel()
        {
            
        }

        public HTTP.Headers GetHeaderData()
        {
            // A new header set is built on each call, so it always reflects the current session id
            // and version.
            HTTP.Headers headerData = new HTTP.Headers();
            headerData.Add(headerSessionIdKey, modelData.SessionId);
            headerData.Add(headerMasterVersionKey, PlayerPrefsManager.MasterVersion);

            return headerData;
        }
    }//class 
}//namespace
