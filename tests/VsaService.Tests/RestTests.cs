/*
 * Drives the running management service through its HTTP routes, sharing one started service and
 * its administrator-authorised client through the xUnit collection fixture. The session test logs
 * in on a client of its own and ends that session, then reads the event log through the fixture's
 * client. The Home, Swagger and certificate upload tests call the fixture's client directly and
 * check only status codes and page or JSON content.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VsaService.Tests;

/// <summary>The REST provider's own jobs: the session's tokens and events, the Home view and Swagger page, the SSL certificate upload.</summary>
[Collection(VsaServiceCollection.Name)]
public class RestTests
{
    /// <summary>
    /// One service process serves every test in the collection, so a test must not end the session
    /// held by this client.
    /// </summary>
    private readonly VsaServiceFixture _service;

    public RestTests(VsaServiceFixture service) => _service = service;

    [Fact]
    public void Account_RenewTokenThenLogout_EndsTheSession_SessionEventsLogged()
    {
        // This client carries no Authorization header, so renewing and logging out below use only
        // this session's tokens and not the fixture's token.
        using var client = new HttpClient { BaseAddress = _service.Client.BaseAddress };
        var login = JObject.Parse(client.PostAsync("api/v2/account/login", VsaServiceFixture.Json(new { username = VsaServiceFixture.AdminName, password = VsaServiceFixture.AdminPassword })).Result.Content.ReadAsStringAsync().Result);
        // Another origin may call with a token, but gets no answer to a call made with the user's cookies.
        var preflight = new HttpRequestMessage(HttpMethod.Options, "api/v2/account/login") { Headers = { { "Origin", "http://other.example" }, { "Access-Control-Request-Method", "POST" } } };
        var cors = client.SendAsync(preflight).Result.Headers;
        // Both parts are compared at once: the requesting origin is echoed back, and no
        // Allow-Credentials header is sent at all.
        Assert.Equal(("http://other.example", false), (string.Join(",", cors.GetValues("Access-Control-Allow-Origin")), cors.Contains("Access-Control-Allow-Credentials")));

        // A valid refresh token yields 201, an unknown one yields 401, and a body with no
        // refreshToken yields 400.
        var renewed = client.PostAsync("api/v2/account/renewToken", VsaServiceFixture.Json(new { refreshToken = (string)login["refreshToken"] })).Result;
        Assert.Equal(201, (int)renewed.StatusCode);
        Assert.Equal(401, (int)client.PostAsync("api/v2/account/renewToken", VsaServiceFixture.Json(new { refreshToken = "garbage" })).Result.StatusCode);
        Assert.Equal(400, (int)client.PostAsync("api/v2/account/renewToken", VsaServiceFixture.Json(new { })).Result.StatusCode);

        var token = (string)JObject.Parse(renewed.Content.ReadAsStringAsync().Result)["accessToken"];
        // Parse splits the text into a scheme and a parameter, so the accessToken value must
        // already carry its scheme word, as in "Bearer abc".
        client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(token);
        var me = JObject.Parse(client.GetStringAsync("api/v2/account/whoAmI").Result);
        Assert.Equal(("globalAdmin", VsaServiceFixture.AdminName), ((string)me["role"], (string)me["user_name"]));
        // Two calls with the same token must report the same user id.
        Assert.Equal((string)me["id"], (string)JObject.Parse(client.GetStringAsync("api/v2/account/whoAmI").Result)["id"]);
        Assert.Equal(200, (int)client.PostAsync("api/v2/account/logout", null).Result.StatusCode);
        // The same token is refused once the session has been logged out.
        Assert.Equal(401, (int)client.GetAsync("api/v2/account/whoAmI").Result.StatusCode);

        // A wrong password is used only to record a failed logon event; the answer is ignored.
        _service.Login(VsaServiceFixture.AdminName, "wrong");
        // Newest events come first and the page holds up to 100 of them, so all three messages
        // from this test should fall within it.
        var events = _service.Call(HttpMethod.Get, "api/v1/events/pages?pageNumber=1&pageSize=100&order=Descending").Body.ToString();
        foreach (var message in new[] { "was successfully logged on", "was logged off", "failed to log on" })
            Assert.Contains($"User '{VsaServiceFixture.AdminName}' {message}", events);
    }

    [Fact]
    public void Home_Index_RendersTheView()
    {
        var response = _service.Client.GetAsync("Home/Index").Result;
        Assert.Equal(200, (int)response.StatusCode);
        Assert.Contains("<h1>Management Console</h1>", response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void Swagger_DocumentHoldsEachVersionsRoutes()
    {
        var paths = JObject.Parse(_service.Client.GetStringAsync("swagger/v1/swagger.json").Result)["paths"];
        Assert.NotNull(paths["/api/v1/account/login"]?["post"]);
        Assert.NotNull(paths["/api/v2/account/login"]?["post"]);
        Assert.Equal(200, (int)_service.Client.GetAsync("swagger/index.html").Result.StatusCode);
    }

    [Fact]
    public void Config_SslUpload_PfxAccepted_OtherFileRefused()
    {
        using var key = RSA.Create(2048);
        // The certificate is valid from a day before until a day after now, which keeps it valid
        // at upload time despite small clock differences.
        using var certificate = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));

        // CreateSelfSigned keeps the private key, so the PKCS#12 export holds both the key and the
        // certificate.
        Assert.Equal(200, Upload(certificate.Export(X509ContentType.Pkcs12)));
        Assert.Equal(500, Upload(System.Text.Encoding.ASCII.GetBytes("not a certificate")));
    }

    private int Upload(byte[] file)
    {
        // Both uploads use the same field and file name, so only the bytes differ between the
        // accepted and the refused case.
        using var form = new MultipartFormDataContent { { new ByteArrayContent(file), "uploadedFile", "ssl.pfx" } };
        return (int)_service.Client.PostAsync("api/v1/config", form).Result.StatusCode;
    }
}
