using System.IO;
using System.Net;
using System.Text;

namespace MeltaTix
{
    /// <summary>
    /// Sends the requests of the program and hands back the text of the replies.
    /// </summary>
    static class ConnectionManager
    {
        /// <summary>
        /// Sends the request, with data (when given) as an application/x-www-form-urlencoded body,
        /// and returns the reply's text. An HTTP error status returns {"status":"ProtocolError"};
        /// a request that can't be made at all throws.
        /// </summary>
        public static string MakeRequest(string url, string method, string data)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;

            try
            {
                if (data != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(data);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                using (WebResponse response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e) when (e.Status == WebExceptionStatus.ProtocolError)
            {
                return "{\"status\":\"ProtocolError\"}";
            }
        }
    }
}
