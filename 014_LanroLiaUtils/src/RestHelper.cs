using System.Net;
using System.Net.Security;

namespace LanroLia.Utils;

/// <summary>
/// Helper class for making RESTful API requests
/// </summary>
public class RestHelper
{
    /// <summary>
    /// Perform a post to a specific url and returns the result as string
    /// </summary>
    /// <param name="url">Full http url including http:// and so forth</param>
    /// <param name="postDataObject">
    /// Post data as an object. Typically this is a Dictionary ({ Username = ..., Password = ... });
    /// or it's a object to be converted into the post data (in which case Content-Type needs to be appropriately set)
    /// </param>
    /// <param name="authToken">Should include the full token string including the token: section</param>
    /// <returns>Raw string data from the Http response.</returns>
    public static string Post(string url, object? postDataObject = null, string? authToken = null,
                              System.Collections.Specialized.NameValueCollection? headerParams = null, string? userAgent = null)
    {
        HttpWebRequest req = (HttpWebRequest) WebRequest.Create(url);
        req.Method = "POST";
        req.ContentType = "application/json; charset=utf-8";
        // gzip, deflate (Content-Encoding)
        req.Headers.Add("accept-encoding: gzip, deflate");
        req.Headers.Add("accept-language: en-US,en;q=0.8");
        req.Accept = "application/json";
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

        // Authorization

        if (!string.IsNullOrEmpty(authToken))
        {
            req.PreAuthenticate = true;
            // The value is sent as given, so the caller must include the scheme prefix in
            // authToken.
            req.Headers.Add("Authorization", authToken);
        }

        if (!string.IsNullOrEmpty(userAgent))
        {
            req.UserAgent = userAgent;
        }

        if (headerParams != null)
        {
            // Each name and value pair is added to the request headers; restricted headers such as
            // Content-Type cannot be set this way and make the call throw.
            req.Headers.Add(headerParams);
        }

        // This check applies to this request only and accepts the server certificate only when the
        // platform reports no policy errors.
        req.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

        // With no body, the request goes out as a POST without a request stream.
        if (postDataObject != null)
        {
            string jsonString = string.Empty;
            // A string is taken to be ready-made JSON and sent unchanged; any other object is
            // serialized first.
            if (postDataObject.GetType() != typeof(string))
                jsonString = Serialization.JsonSerializationHelper.ToJsonNew(postDataObject);
            else
            {
                jsonString = postDataObject as string;
            }

            byte[] postData = new System.Text.UTF8Encoding().GetBytes(jsonString);
            // ContentLength must be the UTF-8 byte count rather than the character count, and it
            // must be set before GetRequestStream; "é" is one char but two bytes.
            req.ContentLength = postData.Length;
            using (Stream postStream = req.GetRequestStream())
            {
                postStream.Write(postData, 0, postData.Length);
                postStream.Close();
            }
        }

        // GetResponse throws a WebException for non-success status codes, so callers get an
        // exception instead of the error body.
        using (Stream responseStream = ((HttpWebResponse) req.GetResponse()).GetResponseStream())
        {
            return new StreamReader(responseStream).ReadToEnd();
        }
    }

    /// <summary>
    /// Prewritten request handler that creates a Json POST request and fires
    /// it against a remove server returning the result synchronously.
    ///
    /// Default is JSON content type request.
    /// </summary>
    /// <returns>string - raw response data</returns>
    public static string SendRequest(string url, object postDataObject, RemoteCertificateValidationHandler certificateValidationHandler, string? userAgent = null)
    {
        HttpWebRequest req = (HttpWebRequest) WebRequest.Create(url);
        req.Method = "POST";
        req.ContentType = "application/json; charset=utf-8";
        // gzip, deflate (Content-Encoding)
        req.Headers.Add("accept-encoding: gzip, deflate");
        req.Headers.Add("accept-language: en-US,en;q=0.8");
        req.Accept = "application/json";
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

        if (!string.IsNullOrEmpty(userAgent))
        {
            req.UserAgent = userAgent;
        }

        // The caller's handler alone decides whether the server certificate is accepted, even when
        // policy errors are present.
        req.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                                                  {
                                                      return certificateValidationHandler.Invoke(cert, chain, sslPolicyErrors);
                                                  };

        string jsonString = string.Empty;
        // postDataObject must not be null here because GetType would throw; there is no empty-body
        // path in this method.
        if (postDataObject.GetType() != typeof(string))
            jsonString = Serialization.JsonSerializationHelper.ToJsonNew(postDataObject);
        else
        {
            jsonString = postDataObject as string;
        }

        byte[] postData = new System.Text.UTF8Encoding().GetBytes(jsonString);
        // As in Post, the UTF-8 byte length has to be fixed before the request stream is opened.
        req.ContentLength = postData.Length;
        using (Stream postStream = req.GetRequestStream())
        {
            postStream.Write(postData, 0, postData.Length);
            postStream.Close();
        }

        using (Stream responseStream = ((HttpWebResponse) req.GetResponse()).GetResponseStream())
        {
            return new StreamReader(responseStream).ReadToEnd();
        }
    }

    /// <summary>
    /// Send a Data GET request (REST request)
    /// </summary>
    public static string SendRequestGet(string url, string? userAgent = null)
    {
        HttpWebRequest req = (HttpWebRequest) WebRequest.Create(url);
        req.Method = "GET";
        req.ContentType = "application/json; charset=utf-8";
        // gzip, deflate (Content-Encoding)
        req.Headers.Add("accept-encoding: gzip, deflate");
        req.Headers.Add("accept-language: en-US,en;q=0.8");
        req.Accept = "application/json";
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

        if (!string.IsNullOrEmpty(userAgent))
        {
            req.UserAgent = userAgent;
        }

        // Only certificates with no policy errors are accepted, the same as in Post.
        req.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

        using (Stream responseStream = ((HttpWebResponse) req.GetResponse()).GetResponseStream())
        {
            return new StreamReader(responseStream).ReadToEnd();
        }
    }
}
