using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OAuth
{
    /// <summary>
    /// OAuth 1.0a HMAC-SHA1 signer. email, password, comment, report and downloads come from the
    /// caller already URL-encoded and go into the signature as they are; a null or empty one is
    /// left out.
    /// </summary>
    public class OAuthBase
    {
        /// <summary>
        /// The characters that RFC 3986 leaves unencoded.
        /// </summary>
        private const string UnreservedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~";

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of the value as RFC 3986 asks, with upper-case hex.
        /// For example "a b/ć" becomes "a%20b%2F%C4%87".
        /// </summary>
        public static string UrlEncode(string value)
        {
            var result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                if (UnreservedChars.IndexOf((char)b) != -1)
                    result.Append((char)b);
                else
                    result.Append('%').Append(b.ToString("X2"));
            }

            return result.ToString();
        }

        /// <summary>
        /// Seconds since the Unix epoch, as the oauth_timestamp parameter.
        /// </summary>
        public string GenerateTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }

        /// <summary>
        /// Signs a request that carries no comment and no report.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, string email, string password, string verifier, string downloads,
            out string normalizedUrl, out string normalizedRequestParameters)
        {
            return GenerateSignature(url, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce,
                email, password, null, null, verifier, downloads, out normalizedUrl, out normalizedRequestParameters);
        }

        /// <summary>
        /// Returns the URL-encoded HMAC-SHA1 signature of METHOD&amp;enc(url)&amp;enc(parameters), keyed
        /// with enc(consumer secret)&amp;enc(token secret). normalizedRequestParameters is the sorted
        /// name=value&amp;... string that becomes the request body; normalizedUrl is scheme, host, the
        /// port when not the default, and path.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, string email, string password, string comment, string report,
            string verifier, string downloads, out string normalizedUrl, out string normalizedRequestParameters)
        {
            var parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("oauth_consumer_key", UrlEncode(consumerKey)),
                new KeyValuePair<string, string>("oauth_nonce", UrlEncode(nonce)),
                new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"),
                new KeyValuePair<string, string>("oauth_timestamp", UrlEncode(timeStamp)),
                new KeyValuePair<string, string>("oauth_version", "1.0")
            };

            if (!string.IsNullOrEmpty(token))
                parameters.Add(new KeyValuePair<string, string>("oauth_token", UrlEncode(token)));
            if (!string.IsNullOrEmpty(verifier))
                parameters.Add(new KeyValuePair<string, string>("oauth_verifier", UrlEncode(verifier)));

            // Already encoded by the caller.
            foreach (var given in new[] { ("email", email), ("password", password), ("comment", comment), ("report", report), ("downloads", downloads) })
            {
                if (!string.IsNullOrEmpty(given.Item2))
                    parameters.Add(new KeyValuePair<string, string>(given.Item1, given.Item2));
            }

            normalizedUrl = url.Scheme + "://" + url.Host + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath;
            normalizedRequestParameters = string.Join("&", parameters
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));

            string signatureBase = httpMethod.ToUpperInvariant() + "&" + UrlEncode(normalizedUrl) + "&" + UrlEncode(normalizedRequestParameters);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret ?? ""))))
            {
                return UrlEncode(Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase))));
            }
        }
    }
}
