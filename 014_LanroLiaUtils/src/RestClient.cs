/*
 * Sends HTTP requests that expect JSON and returns each response body as a string. The two POST
 * overloads follow the same steps: build a request with fixed JSON, compression and language
 * headers, turn the payload into a UTF-8 body, write it, then read the whole reply. The second
 * overload also passes server-certificate checks to a handler supplied by the caller. The GET
 * method uses the same header setup but sends no body. Nothing is kept between calls, since each
 * call builds its own request.
 */
using LanroLia.Utils.Serialization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LanroLia.Utils
{
    public class RestClient
    {
        public static string SendRequest(string url, object postDataObject)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = @"application/json; charset=utf-8";
            request.Headers.Add("accept-encoding: gzip, deflate");
            request.Headers.Add("accept-language: en-US,en;q=0.8");
            request.Accept = "application/json";
            request.UserAgent = "S2D Extension Core Plugin";
            // The response stream arrives already decompressed, which matches the gzip/deflate
            // accept-encoding header, so ReadToEnd returns plain text.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            var postData = string.Empty;

            // A string is sent as it is, so a caller can pass JSON that is already serialized; any
            // other object is serialized first. A null postDataObject throws
            // NullReferenceException at GetType.
            if (postDataObject.GetType() != typeof(string))
                postData = JsonSerializationHelper.ToJsonNew(postDataObject);
            else
                postData = postDataObject as string;

            var byteArray = new UTF8Encoding().GetBytes(postData);
            // The length is counted in bytes, not characters. For example, "héllo" has 5
            // characters but encodes to 6 bytes, so ContentLength is 6, and it must match the
            // bytes written below.
            request.ContentLength = byteArray.Length;

            using (var stream = request.GetRequestStream())
            {
                stream.Write(byteArray, 0, byteArray.Length);
                stream.Close();
            }

            // GetResponse throws WebException for error status codes, so the caller gets an
            // exception instead of an error body.
            using (var responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            {
                return new StreamReader(responseStream).ReadToEnd();
            }
        }

        public static string SendRequest(string url, object postDataObject , RemoteCertificateValidationHandler certificateValidationHandler)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = @"application/json; charset=utf-8";
            request.Headers.Add("accept-encoding: gzip, deflate");
            request.Headers.Add("accept-language: en-US,en;q=0.8");
            request.Accept = "application/json";
            request.UserAgent = "S2D Extension Core Plugin";
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // The callback applies only to this request. The handler's boolean result decides
            // whether the TLS connection is accepted.
            request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                 (object sender, X509Certificate cert, X509Chain chain
                 , SslPolicyErrors sslPolicyErrors) =>
                 {
                     return certificateValidationHandler.Invoke(cert, chain,
                         sslPolicyErrors);
                 });

            var postData = string.Empty;

            if (postDataObject.GetType() != typeof(string))
                postData = JsonSerializationHelper.ToJsonNew(postDataObject);
            else
                postData = postDataObject as string;

            var byteArray = new UTF8Encoding().GetBytes(postData);
            request.ContentLength = byteArray.Length;

            using (var stream = request.GetRequestStream())
            {
                stream.Write(byteArray, 0, byteArray.Length);
                stream.Close();
            }

            using (var responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            {
                return new StreamReader(responseStream).ReadToEnd();
            }
        }

        /// <summary>
        /// The headers are the same as in the POST overloads, but nothing is written to the
        /// request. The response is read the same way.
        /// </summary>
        public static string SendRequestGet(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = @"application/json; charset=utf-8";
            request.Headers.Add("accept-encoding: gzip, deflate");
            request.Headers.Add("accept-language: en-US,en;q=0.8");
            request.Accept = "application/json";
            request.UserAgent = "S2D Extension Core Plugin";
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            using (var responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            {
                return new StreamReader(responseStream).ReadToEnd();
            }
        }

    }
}
