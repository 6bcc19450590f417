using System;

namespace BestHTTP.Caching
{
    /// <summary>
    /// The cache maintanance method maintains the Cache Library's cache structure.
    /// </summary>
    public sealed class HTTPCacheMaintananceParams
    {
        /// <summary>
        /// No range checks, so values are kept as given. MaxCacheSize is in bytes, for example 50 *
        /// 1024 * 1024 = 52428800.
        /// </summary>
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            this.DeleteOlder = deleteOlder;
            this.MaxCacheSize = maxCacheSize;
        }

        /// <summary>
        /// All cached entity that has a lastaccess property smaller than or equal to this parameter, will be deleted.
        /// </summary>
        public TimeSpan DeleteOlder { get; private set; }

        /// <summary>
        /// While the total cache size is greater than the MaxCacheSize in the parameter, their removal will continue. (Bytes)
        /// </summary>
        public ulong MaxCacheSize { get; private set; }
    }
}
