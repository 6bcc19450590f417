using System;
using System.Collections.Generic;

namespace BestHTTP.Caching
{
    /// <summary>
    /// Per resource (file) locks. Name is not appropriate, because we only store object references in the Dictionary.
    /// </summary>
    internal sealed class HTTPCacheFileLock
    {
        /// <summary>
        /// Entries stay until Remove or Clear, so the map grows with each distinct uri acquired.
        /// </summary>
        static Dictionary<Uri, object> FileLocks = new Dictionary<Uri, object>();
        static object SyncRoot = new object();

        /// <summary>
        /// Lookup and insert share SyncRoot, so two threads always get the same lock object for one
        /// uri.
        /// </summary>
        internal static object Acquire(Uri uri)
        {
            lock (SyncRoot)
            {
                object fileLock;
                if (!FileLocks.TryGetValue(uri, out fileLock))
                    FileLocks.Add(uri, fileLock = new object());

                return fileLock;
            }
        }

        /// <summary>
        /// Removing a uri that is not present does nothing.
        /// </summary>
        internal static void Remove(Uri uri)
        {
            lock (SyncRoot)
                if (FileLocks.ContainsKey(uri))
                    FileLocks.Remove(uri);
        }

        internal static void Clear()
        {
            lock (SyncRoot)
                FileLocks.Clear();
        }
    }
}
