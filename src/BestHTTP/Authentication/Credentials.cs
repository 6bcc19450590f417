using System;

namespace BestHTTP.Authentication
{
    /// <summary>
    /// An enum values thats represent all known and supported authentication methods.
    /// </summary>
    public enum AuthenticationTypes
    {
        /// <summary>
        /// Unknown, unsupported authentication method.
        /// </summary>
        Unknown,

        /// <summary>
        /// Basic Authentication as defined in RFC 2617 (http://www.ietf.org/rfc/rfc2617.txt)
        /// </summary>
        Basic,

        /// <summary>
        /// Digest Authentication as defined in RFC 2617 (http://www.ietf.org/rfc/rfc2617.txt)
        /// </summary>
        Digest
    }

    /// <summary>
    /// A representation of the authentication. Right now implicit authentication isn't supported.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// The type stays Unknown with this overload.
        /// </summary>
        public Credentials(string userName, string password)
            : this(AuthenticationTypes.Unknown, userName, password)
        { }

        /// <summary>
        /// All three values are set only here. The private setters keep them fixed after
        /// construction, and the password is kept as the given string.
        /// </summary>
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// Authentication type.
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// User name.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// The password that will be used.
        /// </summary>
        public string Password { get; private set; }
    }
}
