/*
 * Recomputes the expected OAuth 1.0 HMAC-SHA1 signature by hand and compares it with
 * OAuthBase.GenerateSignature. Along the way it checks the normalized URL and the sorted, encoded
 * parameter string returned through the out arguments.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using OAuth;
using Xunit;

namespace MeltaTix.Tests
{
    public class OAuthBaseTests
    {
        [Fact]
        public void SignsTheSortedParametersWithTheConsumerAndTokenSecrets()
        {
            var oauth = new OAuthBase();
            // The method "post" in lower case still signs as POST, and the space in the path
            // becomes %20 in the returned URL.
            string signature = oauth.GenerateSignature(new Uri("http://localhost:5080/game/details/Some Game"), "key", "sec ret", "", "",
                "post", "1700000000", "123456", "a%40b.c", null, null, "%5B%5D", out string url, out string parameters);

            // The empty token is left out, the pre-encoded values stay as they are, names are sorted.
            Assert.Equal("http://localhost:5080/game/details/Some%20Game", url);
            Assert.Equal("downloads=%5B%5D&email=a%40b.c&oauth_consumer_key=key&oauth_nonce=123456"
                + "&oauth_signature_method=HMAC-SHA1&oauth_timestamp=1700000000&oauth_version=1.0", parameters);
            // In the signature base every part is escaped once more, so a%40b.c turns into
            // a%2540b.c and the URL's %20 into %2520.
            string signatureBase = "POST&http%3A%2F%2Flocalhost%3A5080%2Fgame%2Fdetails%2FSome%2520Game&"
                + "downloads%3D%255B%255D%26email%3Da%2540b.c%26oauth_consumer_key%3Dkey%26oauth_nonce%3D123456"
                + "%26oauth_signature_method%3DHMAC-SHA1%26oauth_timestamp%3D1700000000%26oauth_version%3D1.0";
            // The key is the escaped consumer secret, then "&", then the escaped token secret; the
            // token secret is empty here, so the key ends in "&".
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes("sec%20ret&")))
            {
                string expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
                Assert.Equal(Uri.EscapeDataString(expected), signature);
            }
        }

        [Fact]
        public void SignsTheTokenVerifierCommentAndReportWhenGiven()
        {
            var oauth = new OAuthBase();
            string signature = oauth.GenerateSignature(new Uri("https://example.org/log/"), "key", "secret", "t/ö ken", "tsecret",
                "POST", "1", "2", null, null, "c%20", "r", "v", null, out string url, out string parameters);

            Assert.Equal("https://example.org/log/", url);
            // The token is percent-encoded as UTF-8 with its slash escaped, while comment, report
            // and verifier take their alphabetical places among the oauth_ names.
            Assert.Equal("comment=c%20&oauth_consumer_key=key&oauth_nonce=2&oauth_signature_method=HMAC-SHA1"
                + "&oauth_timestamp=1&oauth_token=t%2F%C3%B6%20ken&oauth_verifier=v&oauth_version=1.0&report=r", parameters);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes("secret&tsecret")))
            {
                string signatureBase = "POST&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(parameters);
                Assert.Equal(Uri.EscapeDataString(Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)))), signature);
            }
        }
    }
}
