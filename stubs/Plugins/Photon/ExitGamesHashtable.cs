// Stand-in for Photon's client library types (ExitGames.Client.Photon): the Hashtable, whose indexer gives null for a
// missing key, and the protocol and log level settings.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0,
    }

    public enum DebugLevel : byte
    {
        ERROR = 1,
    }

    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}
