namespace OpenApi.API
{
    /// <summary>
    /// Addition flags that can be set in the dwFlags parameter of the InternetSetCookieEx() function.
    /// </summary>
    public enum InternetCookieFlags
    {
        /// <summary>
        /// Source of cookie is HTTP.
        /// </summary>
        INTERNET_COOKIE_HTTPONLY = 0x2000,
        /// <summary>
        /// The cookie was set from a 3rd party context (e.g. it was set by the server specified in the src parameter of an IMG tag on a web page).
        /// </summary>
        INTERNET_COOKIE_THIRD_PARTY = 0x00000010,
        /// <summary>
        /// Restrict cookie to those sites established in restricted zone, such as on untrusted content from the Internet.
        /// </summary>
        INTERNET_FLAG_RESTRICTED_ZONE = 0x00020000
    }
}
