/*
 * Runs a three-request OAuth login and then sends signed POST requests for user, game, installer,
 * extra-file and checksum details, and for debug reports. Login goes GetOauthAuthorization, then
 * authorizeTempToken, then getToken. Each step reads the previous reply as a query string and
 * passes its first two values on, and the last step encrypts the access token and secret into the
 * registry. Later requests decrypt that stored pair, sign the URL with it and with the consumer
 * key and secret, and post the normalized parameters with the signature appended. Results are
 * strings: a raw reply, an empty string, or small JSON status strings that callers must tell
 * apart.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Web;
using MeltaTix.Annotations;
using MeltaTix.Utilities;
using OAuth;

namespace MeltaTix
{
    class OAuthRequests
    {
        /// <summary>
        /// Returns the one instance built by the static initializer in the Singleton region.
        /// </summary>
        public static OAuthRequests Instance
        {
            get { return instance; }
        }

        private string GetCurrentTimestamp()
        {

            //sync timestamp after login
            lock (_locker)
            {


                // Adds the local seconds elapsed since AppWindow.timeReceivedtimeStamp to
                // AppWindow.timeStamp, so the result moves forward with the local clock from the
                // stored value; both values are read under the shared static lock.
                var timeDifference = DateTime.Now - AppWindow.timeReceivedtimeStamp;

                return Convert.ToInt64(AppWindow.timeStamp + timeDifference.TotalSeconds).ToString();
            }
        }

        /// <summary>
        /// Thread safe generating nonce
        /// </summary>
        /// <returns></returns>
        string GenerateNonce()
        {
            // Random is not safe for concurrent use, so calls are serialized on the static lock
            // that GetCurrentTimestamp also takes.
            lock (_locker)
            {
                // Next's upper bound is exclusive, so nonces range from 123400 to 999999998 and
                // are six to nine digits long.
                return random.Next(123400, 999999999).ToString();
            }
        }

        /// <summary>
        /// Temporary token - part1
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string GetOauthAuthorization(String email, string password)
        {
            // Step one of login signs a POST to the OauthGetTempToken URL with only the consumer
            // key and secret, leaving token, secret, credentials and verifier null. It then hands
            // the parsed token pair to authorizeTempToken and returns whatever that chain returns.
            OAuthBase oAuth = new OAuthBase();
           
            Uri uri = new Uri(Properties.Settings.Default.OauthGetTempToken);
            string oauth_token;
            string oauth_token_secret;
            string normalizedUrl;
            string normalizedRequestParameters;
            var response = string.Empty;
            // The current download list as JSON is URL-encoded and passed into every
            // GenerateSignature call in this class.
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {


                // GenerateSignature also outputs the normalized URL and parameter string, and
                // these, not uri and the raw values, are what get posted.
                string signature = oAuth.GenerateSignature(
                    uri,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    null,
                    null,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null, // email
                    null, // password
                    
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                // The signature becomes one more form field after the normalized parameters,
                // making up the POST body.
                string signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);

                // The reply is read as a query string and its values are taken by position, so the
                // token must come first and the secret second. An empty reply or one with fewer
                // than two values throws here and lands in the catch.
                NameValueCollection qscoll = HttpUtility.ParseQueryString(response);

                oauth_token = qscoll[0].Trim();
                oauth_token_secret = qscoll[1].Trim();

            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);

                // Any failure, including a malformed reply, is reported and the raw reply is
                // returned instead of a status JSON; it is empty if the request itself threw.
                return response;
            }

            
            // Only reached when both values were parsed; the chain's result (OK, Credentials or a
            // raw reply) passes straight back to the caller.
            return authorizeTempToken(email, password, oauth_token, oauth_token_secret);
        }



        /// <summary>
        /// Temporary token part2
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <param name="oauth_token"></param>
        /// <param name="oauth_token_secret"></param>
        /// <returns></returns>
        string authorizeTempToken(string email, string password, string oauth_token, string oauth_token_secret)
        {
            // Step two signs with the temporary token pair plus the user's email and password and
            // posts to the OauthAuthorizeTempToken URL; the reply supplies the token to use next
            // and a verifier.
            OAuthBase oAuth = new OAuthBase();


            Uri uri = new Uri(Properties.Settings.Default.OauthAuthorizeTempToken);

            string oauth_verifier;
            string normalizedUrl;
            string normalizedRequestParameters;
            var response = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {


                // Both credentials are URL-encoded before signing, and the email is lower-cased
                // first.
                string signature = oAuth.GenerateSignature(
                    uri,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    OAuthBase.UrlEncode(email.ToLower()), //.ToLower() for new users - make email capital bounced back with 400
                    OAuthBase.UrlEncode(password),
                    
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                string signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);

                NameValueCollection qscoll = HttpUtility.ParseQueryString(response);

                // The first reply value replaces oauth_token and the second becomes the verifier;
                // the step-one secret is not replaced and is passed on unchanged.
                oauth_token = qscoll[0].Trim();
                oauth_verifier = qscoll[1].Trim();
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);

                // Every failure here, whether from the network or from an unparsable reply, is
                // mapped to the same Credentials status string.
                return "{\"status\":\"Credentials\"}"; //react accordingly
            }

            // The reply's token, the step-one secret and the verifier go to getToken.
            return getToken(oauth_token, oauth_token_secret, oauth_verifier);
        }



        /// <summary>
        /// Last part - creation of access tokens
        /// </summary>
        /// <param name="oauth_token"></param>
        /// <param name="oauth_token_secret"></param>
        /// <param name="oauth_verifier"></param>
        /// <returns></returns>
        string getToken(string oauth_token, string oauth_token_secret, string oauth_verifier)
        {
            // The final step signs with the temporary pair plus the verifier and posts to the
            // OauthGetToken URL; the reply's first two values are the access token and secret.
            OAuthBase oAuth = new OAuthBase();


            Uri uri = new Uri(Properties.Settings.Default.OauthGetToken);
            string normalizedUrl;
            string normalizedRequestParameters;
            var response = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {
                string signature = oAuth.GenerateSignature(
                    uri,
                     EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    oauth_verifier,
                    
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                string signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);

                NameValueCollection qscoll = HttpUtility.ParseQueryString(response);

                oauth_token = qscoll[0].Trim();
                oauth_token_secret = qscoll[1].Trim();

                // Both values are encrypted and written to the registry. The other request methods
                // here read them back through GetTokenFromRegistry and answer with the Registry
                // status when that read fails.
                RegistryMethods.SaveTokenToRegistry(EncryptionMethods.EncryptStringToBytes(oauth_token), EncryptionMethods.EncryptStringToBytes(oauth_token_secret));
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);

                // A failed request, parse or save returns the raw reply, which differs from the
                // fixed OK string returned on success.
                return response;
            }

            // Success is signalled by this fixed JSON string; the tokens themselves are not
            // returned.
            return "{\"status\":\"OK\"}";
        }


        /// <summary>
        /// Get loggedin user details 
        /// </summary>
        /// <returns></returns>
        public string GetUserDetails()
        {
            // Posts a request signed with the stored access token for user details and returns the
            // raw reply.
            byte[] encryptedToken;
            byte[] encryptedToken_secret;
            string oauth_token;
            string oauth_token_secret;
            string response = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {


                RegistryMethods.GetTokenFromRegistry(out encryptedToken, out encryptedToken_secret);

                oauth_token = EncryptionMethods.DecryptStringFromBytes(encryptedToken);
                oauth_token_secret = EncryptionMethods.DecryptStringFromBytes(encryptedToken_secret);
            }
            catch (Exception)
            {
                // Any exception while reading or decrypting the stored pair yields the Registry
                // status, and no request is sent.
                return "{\"status\":\"Registry\"}";//not loggedin
            }

            var oAuth = new OAuthBase();

            // The setting gets "stable/" appended directly, so a setting ending in "user/" would
            // give "user/stable/".
            Uri Url = new Uri(Properties.Settings.Default.GetUserDetails + "stable/");

            string normalizedRequestParameters;
            string normalizedUrl;
            string signature;
            string signatureString;

            try
            {
                signature = oAuth.GenerateSignature(Url,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);
                // Unlike the detail methods below, a failure here is not retried and yields an
                // empty string.
                response = string.Empty;
            }

            return response;
        }


        /// <summary>
        /// One Random per instance feeds GenerateNonce, which guards it with the static lock.
        /// </summary>
        Random random = new Random();

        /// <summary>
        /// CRC of installer packages
        /// </summary>
        /// <param name="gameTitle">title of game</param>
        /// <param name="fileNumber">file number</param>
        /// <param name="repeat">number of attempts in case of failure</param>
        /// <returns></returns>
        public string GetCrcDetails(string gameTitle, string fileNumber, [UsedImplicitly] int repeat = 3)
        {
            byte[] encryptedToken;
            byte[] encryptedToken_secret;
            string oauth_token;
            string oauth_token_secret;
            string response = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {


                // The stored pair is read again on every attempt, because each retry re-enters the
                // whole method.
                RegistryMethods.GetTokenFromRegistry(out encryptedToken, out encryptedToken_secret);

                oauth_token = EncryptionMethods.DecryptStringFromBytes(encryptedToken);
                oauth_token_secret = EncryptionMethods.DecryptStringFromBytes(encryptedToken_secret);
            }
            catch (Exception)
            {
                return "{\"status\":\"Registry\"}";//not loggedin
            }


            var oAuth = new OAuthBase();
            // The URL is setting + title + "/" + file number + "/crc/"; for example, title abc and
            // file 2 give a path ending abc/2/crc/.
            Uri Url = new Uri(Properties.Settings.Default.GetInstallerLink + gameTitle + "/" + fileNumber + "/crc/");

            string normalizedRequestParameters;
            string normalizedUrl;
            string signature;
            string signatureString;

            try
            {
                signature = oAuth.GenerateSignature(Url,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);

                // A reply exactly equal to this ProtocolError JSON is turned into an exception so
                // it takes the retry path; any other reply, even another error status, is returned
                // as is.
                if (response == "{\"status\":\"ProtocolError\"}")
                {
                    throw new WebException();
                }
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);
                // Logs the retries left before the decrement, so the first failure with the
                // default prints 3; it is logged even when repeat is 0 and no retry follows.
                Trace.WriteLine($"Thread {Thread.CurrentThread.Name} repeats the request for the {repeat} time");

                // repeat counts the retries left. The default 3 allows up to four attempts 500 ms
                // apart, and each recursive call passes the decremented value.
                if (repeat>0)
                {
                    Thread.Sleep(500);
                    return GetCrcDetails(gameTitle, fileNumber,--repeat);
                }
            }


            // After the final failed attempt the response falls through: it is empty if the
            // request threw, or the ProtocolError string if that reply caused the throw.
            return response;
        }

        
        /// <summary>
        /// Getting installer links
        /// </summary>
        /// <param name="gameTitle"></param>
        /// <param name="repeat"></param>
        /// <returns></returns>
        public string GetInstallerDetails(string gameTitle, string fileNumber, int repeat = 3)
        {
            // Posts a request signed with the stored access token for a game file's details under
            // a "/file/" path.
            byte[] encryptedToken;
            byte[] encryptedToken_secret;
            string oauth_token;
            string oauth_token_secret;
            string response = string.Empty;
            string normalizedUrl;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {
                RegistryMethods.GetTokenFromRegistry(out encryptedToken, out encryptedToken_secret);

                oauth_token = EncryptionMethods.DecryptStringFromBytes(encryptedToken);
                oauth_token_secret = EncryptionMethods.DecryptStringFromBytes(encryptedToken_secret);
            }
            catch (Exception)
            {
                return "{\"status\":\"Registry\"}";//not loggedin
            }


            var oAuth = new OAuthBase();
            
            // The file URL comes from the installer-link setting with "/installer/" and "/extra/"
            // replaced by "/file/"; title and file number are then appended with no trailing
            // slash.
            string fileLink = Properties.Settings.Default.GetInstallerLink;
            fileLink = fileLink.Replace("/installer/", "/file/");
            fileLink = fileLink.Replace("/extra/", "/file/");

            Uri Url = new Uri(fileLink + gameTitle + "/" + fileNumber);

            string normalizedRequestParameters;
            string signature;
            string signatureString;

            try
            {
                signature = oAuth.GenerateSignature(Url,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                signatureString = "&oauth_signature=" + signature;

                // The same rewrite is applied to the normalized URL that is actually posted.
                normalizedUrl = normalizedUrl.Replace("/installer/", "/file/");
                normalizedUrl = normalizedUrl.Replace("/extra/", "/file/");

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);
                // The default 3 gives up to four attempts 500 ms apart. There is no ProtocolError
                // check, so only thrown exceptions are retried, and the last failure returns an
                // empty string.
                if (repeat>0)
                {
                    Thread.Sleep(500);
                    return GetInstallerDetails(gameTitle, fileNumber, --repeat);
                }
            }

            return response;
        }
        /// <summary>
        /// Getting game details
        /// </summary>
        /// <param name="gameTitle"></param>
        /// <param name="repeat"></param>
        /// <returns></returns>
        public string GetGameDetails(string gameTitle, int repeat = 5)
        {
            // Posts a request signed with the stored access token for a game's details and returns
            // the raw reply.
            byte[] encryptedToken;
            byte[] encryptedToken_secret;
            string oauth_token;
            string oauth_token_secret;
            string response = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {


                RegistryMethods.GetTokenFromRegistry(out encryptedToken, out encryptedToken_secret);

                oauth_token = EncryptionMethods.DecryptStringFromBytes(encryptedToken);
                oauth_token_secret = EncryptionMethods.DecryptStringFromBytes(encryptedToken_secret);
            }
            catch (Exception)
            {
                return "{\"status\":\"Registry\"}";//not loggedin
            }


            var oAuth = new OAuthBase();
            // The title is appended directly to the setting, with no separator or trailing slash
            // added.
            Uri Url = new Uri(Properties.Settings.Default.GetGameDetails + gameTitle);

            string normalizedRequestParameters;
            string normalizedUrl;
            string signature;
            string signatureString;

            try
            {
                signature = oAuth.GenerateSignature(Url,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);

                // Logged before the retry check, so it also appears on the last failure when
                // repeat is 0.
                Trace.WriteLine($"Thread {Thread.CurrentThread.Name} repeats the request for the {repeat} time");
                // The default 5 allows up to six attempts 500 ms apart; the last failure returns
                // an empty string, because response is only assigned once a request succeeds.
                if (repeat > 0)
                {
                    Thread.Sleep(500);
                    return GetGameDetails(gameTitle, --repeat);
                }

            }


            return response;
        }



        /// <summary>
        /// Get details of extra file
        /// </summary>
        /// <param name="gameTitle"></param>
        /// <param name="fileNumber"></param>
        /// <param name="repeat"></param>
        /// <returns></returns>
        public string GetExtraDetails(string gameTitle, string fileNumber, int repeat = 5)
        {
            // Posts a request signed with the stored access token for an extra file's details and
            // returns the raw reply.
            byte[] encryptedToken;
            byte[] encryptedToken_secret;
            string oauth_token;
            string oauth_token_secret;
            string response = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();
            try
            {


                RegistryMethods.GetTokenFromRegistry(out encryptedToken, out encryptedToken_secret);

                oauth_token = EncryptionMethods.DecryptStringFromBytes(encryptedToken);
                oauth_token_secret = EncryptionMethods.DecryptStringFromBytes(encryptedToken_secret);
            }
            catch (Exception)
            {
                return "{\"status\":\"Registry\"}";//not loggedin
            }


            var oAuth = new OAuthBase();
            // The URL is setting + title + "/" + file number + "/"; for example, title abc and
            // file 2 give a path ending abc/2/.
            Uri Url = new Uri(Properties.Settings.Default.GetExtraLink + gameTitle + "/" + fileNumber + "/");

            string normalizedRequestParameters;
            string normalizedUrl;
            string signature;
            string signatureString;

            try
            {
                signature = oAuth.GenerateSignature(Url,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                signatureString = "&oauth_signature=" + signature;

                response = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);

                // With the default 5 there are up to six attempts 500 ms apart, without trace
                // logging; only thrown exceptions are retried, and the last failure yields an
                // empty string.
                if (repeat>0)
                {
                    Thread.Sleep(500);
                    return GetExtraDetails(gameTitle, fileNumber, --repeat);
                }
            }


            return response;
        }

        

        public string SendDebugFile(string comment, string report)
        {
            // A missing SendLogFile setting returns "error" before anything else is done.
            if (Properties.Settings.Default.SendLogFile == null) return "error";


            byte[] encryptedToken;
            byte[] encryptedToken_secret;
            string oauth_token;
            string oauth_token_secret;
            string normalizedUrl;
            string normalizedRequestParameters;
            string signatureString;

            var responseResult = string.Empty;
            string jsonString = DownloadsManager.Instance.DownloadsToJson();

            // A setting of exactly "/" returns "success" without sending anything.
            if (Properties.Settings.Default.SendLogFile == "/") return "success";
            Uri Url = new Uri(Properties.Settings.Default.SendLogFile);
            var oAuth = new OAuthBase();
            try
            {


                RegistryMethods.GetTokenFromRegistry(out encryptedToken, out encryptedToken_secret);

                oauth_token = EncryptionMethods.DecryptStringFromBytes(encryptedToken);
                oauth_token_secret = EncryptionMethods.DecryptStringFromBytes(encryptedToken_secret);


            }
            catch (Exception)
            {
                // Unlike the other requests, a missing stored token does not stop the report; it
                // is signed with an empty token and secret.
                oauth_token = string.Empty;
                oauth_token_secret = string.Empty;
            }


            try
            {

                string _comment = OAuthBase.UrlEncode(comment);
                // The report is prefixed with "WIN" and a newline before URL-encoding.
                string _report = OAuthBase.UrlEncode("WIN" + Environment.NewLine + report);

                // This call also passes the encoded comment and report, so it uses the
                // GenerateSignature parameter list with two extra arguments.
                string signature = oAuth.GenerateSignature(Url,
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerKey),
                    EncryptionMethods.DecryptStringFromBytes(AppWindow.consumerSecret),
                    oauth_token,
                    oauth_token_secret,
                    "POST",
                    oAuth.GenerateTimeStamp(),
                    GenerateNonce(),
                    null,
                    null,
                    _comment,
                    _report,
                    null,
                    OAuthBase.UrlEncode(jsonString),
                    out normalizedUrl,
                    out normalizedRequestParameters);

                signatureString = "&oauth_signature=" + signature;

                responseResult = ConnectionManager.MakeRequest(normalizedUrl, "POST", normalizedRequestParameters + signatureString);
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);

                // Any failure while encoding, signing or sending returns "error".
                return "error";
            }


            // On success the server's reply is returned unchanged.
            return responseResult;
        }


        #region Singleton
        /// <summary>
        /// Built eagerly by the static field initializer, so it exists before the class is first
        /// used.
        /// </summary>
        private static OAuthRequests instance = new OAuthRequests();

        /// <summary>
        /// Static lock taken by GenerateNonce and GetCurrentTimestamp, so those two never run at
        /// the same time.
        /// </summary>
        private static readonly object _locker = new object();
        #endregion
    }
}
