using System;
using System.Collections.Generic;

namespace BestHTTP.Caching
{
    /// <summary>
    /// Url-s as dictionary keys must mean the same dictionary entry even if they differ in the fragment part.
    /// </summary>
    public sealed class UriComparer : IEqualityComparer<Uri>
    {
        public bool Equals(Uri x, Uri y)
        {
            // HttpRequestUrl leaves out the fragment, so "/p#x" and "/p" compare equal.
            return Uri.Compare(x, y, UriComponents.HttpRequestUrl, UriFormat.SafeUnescaped, StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// The hash uses the same components and format as Equals so equal Uris share a bucket. A
        /// null uri throws.
        /// </summary>
        public int GetHashCode(Uri uri)
        {
            return uri.GetComponents(UriComponents.HttpRequestUrl, UriFormat.SafeUnescaped).GetHashCode();
        }
    }
}
