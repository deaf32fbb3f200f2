using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// Cluster join: a partner node (a second VSA service, a copy of the program in a folder of its own with its own port,
/// settings and state) is joined to the fixture's node with the credentials of its administrator.
/// </summary>
[Collection(VsaServiceCollection.Name)]
public class ClusterTests
{
    private readonly VsaServiceFixture _service;

    public ClusterTests(VsaServiceFixture service) => _service = service;

    private JToken Join(int port, string password)
        => _service.Finished(_service.Call(HttpMethod.Post, "api/v1/managedappliances",
            new { ip = $"127.0.0.1:{port}", userName = VsaServiceFixture.AdminName, password }).Body);

    private static JArray Nodes(HttpClient client)
        => (JArray)JObject.Parse(client.GetStringAsync("api/v1/managedappliances").Result)["rows"];

    [Fact]
    public void Join_NodesListEachOther_PartnerServedThroughNode_MutualAndForcedRemoval()
    {
        var port = VsaServiceFixture.Port + 10;
        var state = Path.Combine(_service.State, "partner");
        var folder = Path.Combine(state, "program");
        foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(folder, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        string partnerId;
        using (_service.StartNode(folder, state, port, _service.NodeEnvironment(state)))
        {
            using var partnerClient = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
            var token = JObject.Parse(partnerClient.PostAsync("api/v1/account/login",
                VsaServiceFixture.Json(new { username = VsaServiceFixture.AdminName, password = VsaServiceFixture.AdminPassword })).Result.Content.ReadAsStringAsync().Result);
            partnerClient.DefaultRequestHeaders.Authorization = System.Net.Http.Headers.AuthenticationHeaderValue.Parse((string)token["accessToken"]);
            var localId = (string)Nodes(_service.Client).Single()["id"];
            partnerId = (string)Nodes(partnerClient).Single()["id"];

            Assert.Equal("Faulted", (string)Join(port, "wrong")["status"]);
            Assert.Single(Nodes(_service.Client));

            Assert.Equal("RanToCompletion", (string)Join(port, VsaServiceFixture.AdminPassword)["status"]);
            var partnerRow = Nodes(_service.Client).Single(n => (string)n["id"] == partnerId);
            Assert.False((bool)partnerRow["local"]);
            Assert.Equal($"127.0.0.1:{port}", (string)partnerRow["ip"]);
            Assert.Equal(JTokenType.Null, partnerRow["availability_status"].Type);
            Assert.Equal(new[] { localId, partnerId }.OrderBy(i => i), Nodes(partnerClient).Select(n => (string)n["id"]).OrderBy(i => i));
            Assert.Equal("Faulted", (string)Join(port, VsaServiceFixture.AdminPassword)["status"]);

            // The partner's disks, users and events are read by the node with the partner's trust of its certificate.
            Assert.Contains(_service.Call(HttpMethod.Get, "api/v1/disks?nodeId=" + partnerId).Body["rows"], d => (string)d["name"] == "sdb");
            var users = _service.Call(HttpMethod.Get, "api/v1/users?nodeId=" + partnerId).Body["rows"];
            Assert.Contains(users, u => (string)u["username"] == VsaServiceFixture.AdminName);
            var events = _service.Call(HttpMethod.Get, $"api/v1/events/pages?nodeId={partnerId}&PageSize=10&PageNumber=1").Body["rows"];
            Assert.Contains(events, e => ((string)e["message"]).Contains($"127.0.0.1:{VsaServiceFixture.Port}"));

            var removal = _service.Finished(_service.Call(HttpMethod.Delete, "api/v1/managedappliances", new { applianceId = partnerId, mutualRemove = true }).Body);
            Assert.Equal("RanToCompletion", (string)removal["status"]);
            Assert.Single(Nodes(_service.Client));
            for (var i = 0; i < 20 && Nodes(partnerClient).Count > 1; i++)
                Thread.Sleep(500);
            Assert.Single(Nodes(partnerClient));
            Assert.Empty(Directory.EnumerateFiles(Path.Combine(state, "partners")));

            Assert.Equal("RanToCompletion", (string)Join(port, VsaServiceFixture.AdminPassword)["status"]);
        }

        // A partner that no longer answers is listed with its error; a forced removal leaves it out all the same.
        Assert.NotEqual(JTokenType.Null, Nodes(_service.Client).Single(n => (string)n["id"] == partnerId)["availability_status"].Type);
        var forced = _service.Finished(_service.Call(HttpMethod.Delete, "api/v1/managedappliances", new { applianceId = partnerId, mutualRemove = true, forceRemove = true }).Body);
        Assert.Equal("RanToCompletion", (string)forced["status"]);
        Assert.Single(Nodes(_service.Client));
    }
}
