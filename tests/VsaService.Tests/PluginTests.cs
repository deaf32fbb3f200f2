/*
 * Exercises the plugin routes of the shared service fixture, one feature per test. It covers event
 * paging, the SMB file share lifecycle with its update reservation, errors for file shares and
 * tasks, the vCenter integration against a separately started Python process, the setup wizard's
 * one-time run, and CPU queries read from a metrics store that the test fills itself. Asynchronous
 * routes answer with a task body. Finished turns that body into the final task state, and
 * result.value or error text is read from it. Some tests write the fixture's state files directly.
 * After the wizard succeeds, it answers 405 to any further run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using LanroLia.Performance.Client;
using LanroLia.Performance.Client.DTO;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// The VSA plugin's jobs through the service's routes: events, file shares (the file-services scripts, stubs/fileservices),
/// tasks, vCenter (the plugin service stand-in, stubs/vcenter), the setup wizard and performance (the metrics store).
/// </summary>
[Collection(VsaServiceCollection.Name)]
public class PluginTests
{
    private readonly VsaServiceFixture _service;

    public PluginTests(VsaServiceFixture service) => _service = service;

    /// <summary>
    /// Row 0 of the appliance list is the node every test here acts on. It is fetched again on each
    /// access.
    /// </summary>
    private string NodeId => (string)_service.Call(HttpMethod.Get, "api/v1/managedappliances").Body["rows"][0]["id"];

    [Fact]
    public void Events_AddedEventIsListed_BadPageRefused()
    {
        // A new GUID in the description makes this event unique, so the Contains check on the page
        // matches only the event added here.
        var text = "plugin test event " + Guid.NewGuid();
        Assert.Equal(200, _service.Call(HttpMethod.Post, "api/v1/events/add",
            new { severity = "Info", source = "VCenterPlugin", entity = "VCenterPlugin", entityName = "tests", description = text }).Status);

        var (status, page) = _service.Call(HttpMethod.Get, "api/v1/events/pages?pageNumber=1&pageSize=100");
        Assert.Equal(200, status);
        Assert.Contains(text, page.ToString());
        // Page numbers start at 1, and pageNumber=0 is answered with 400.
        Assert.Equal(400, _service.Call(HttpMethod.Get, "api/v1/events/pages?pageNumber=0&pageSize=10").Status);
    }

    [Fact]
    public void FileShares_CreateReserveUpdateDelete_ThroughTheScripts()
    {
        var node = NodeId;
        // The share folder lies under the fixture's state directory. The Directory.Exists check
        // below shows that creating the share also creates this folder.
        var path = Path.Combine(_service.State, "volumes", "v1", "docs");
        var created = _service.Call(HttpMethod.Post, "api/v1/fileservices/protocols/smb/shares", new
        {
            objectType = "create_file_share_smb.1.0", fileShareType = "SMB", nodeId = node, fileShareName = "docs", volumeName = "v1",
            pathOnVolume = path, accessSettings = new { usersAccess = new[] { new { userLogin = "admin", accessLevel = "ReadWrite" } }, guestAccess = "NoAccess", isBrowseable = true }
        });
        // Creation answers 201 with a task body. The finished task's result.value holds the uid of
        // the new share, and the list entry must match that uid.
        Assert.Equal(201, created.Status);
        var uid = (string)_service.Finished(created.Body)["result"]["value"]["fileShareUid"];
        // Element 0 of the node's share list is taken, so this share is expected to be the only
        // one. The empty-list check after deletion relies on the same thing.
        var share = ((JArray)_service.Call(HttpMethod.Get, "api/v1/fileservices/shares?nodeId=" + node).Body)[0];
        Assert.Equal("docs", (string)share["fileShareName"]);
        Assert.Equal("Active", (string)share["fileShareState"]);
        Assert.True(Directory.Exists(path));
        Assert.Equal(uid, (string)share["fileShareUid"]);

        // an update needs the session's reservation of the protocol
        Assert.Equal("c1", (string)_service.Finished(_service.Call(HttpMethod.Post, "api/v1/fileservices/protocols/smb/shares/reserveForUpdate",
            new { objectType = "reserve_file_share.1.0", nodeId = node, reservationType = "FileShareUpdate", reservationCode = "c1", fileShareType = "SMB" }).Body)["result"]["value"]["reservationCode"]);
        // Once SMB is reserved, the smb reservation list answers 200, while nfs has no reservation
        // and answers 204.
        Assert.Equal(200, _service.Call(HttpMethod.Get, "api/v1/fileservices/protocols/smb/shareReservations?nodeId=" + node).Status);
        Assert.Equal(204, _service.Call(HttpMethod.Get, "api/v1/fileservices/protocols/nfs/shareReservations?nodeId=" + node).Status);
        object Update(string code, string name) => new { objectType = "file_share_update_settings_smb.1.0", nodeId = node, fileShareUid = uid, fileShareType = "SMB", reservationCode = code, fileShareName = name };
        // An update with a different reservation code fails inside the task with the
        // another-session message, so the error shows up in the finished task rather than in the
        // HTTP status.
        Assert.Contains("reserved for update by another session", _service.Finished(_service.Call(HttpMethod.Put, "api/v1/fileservices/protocols/smb/shares", Update("other", "x")).Body).ToString());
        // With the session's code c1 the rename goes through, and reading the share back by uid
        // shows docs2.
        _service.Finished(_service.Call(HttpMethod.Put, "api/v1/fileservices/protocols/smb/shares", Update("c1", "docs2")).Body);
        Assert.Equal("docs2", (string)_service.Call(HttpMethod.Get, $"api/v1/fileservices/protocols/smb/shares/{uid}?nodeId={node}").Body["fileShareName"]);

        // The reservation is released before the share is deleted. After that, the smb reservation
        // list is empty again and answers 204.
        _service.Finished(_service.Call(HttpMethod.Delete, "api/v1/fileservices/protocols/smb/shareReservations",
            new { objectType = "delete_file_share_reservation.1.0", nodeId = node, reservationCode = "c1", fileShareType = "SMB" }).Body);
        Assert.Equal(204, _service.Call(HttpMethod.Get, "api/v1/fileservices/protocols/smb/shareReservations?nodeId=" + node).Status);
        _service.Finished(_service.Call(HttpMethod.Delete, "api/v1/fileservices/protocols/smb/shares",
            new { objectType = "delete_file_share.1.0", nodeId = node, fileShareUid = uid, fileShareType = "SMB", forced = false }).Body);
        // After a non-forced delete, the node lists no shares at all.
        Assert.Empty((JArray)_service.Call(HttpMethod.Get, "api/v1/fileservices/shares?nodeId=" + node).Body);
    }

    [Fact]
    public void FileShares_UnknownShareAndEmptyName_AnswerTheErrors()
    {
        var node = NodeId;
        // Asking for an unknown share uid answers with a body that names the uid.
        Assert.Contains("Share nope not found", _service.Call(HttpMethod.Get, $"api/v1/fileservices/protocols/nfs/shares/nope?nodeId={node}").Body.ToString());
        // The route accepts an empty fileShareName, but the task finishes with an invalid share
        // name error.
        var created = _service.Call(HttpMethod.Post, "api/v1/fileservices/protocols/nfs/shares", new
        {
            objectType = "create_file_share_nfs.1.0", fileShareType = "NFS", nodeId = node, fileShareName = "", pathOnVolume = Path.Combine(_service.State, "volumes", "x")
        });
        Assert.Contains("Invalid share name", _service.Finished(created.Body).ToString());
        // An unknown task id is answered with 404.
        Assert.Equal(404, _service.Call(HttpMethod.Get, "api/v1/tasks/no-such-task").Status);
    }

    [Fact]
    public void VCenter_PluginInfoAndDefaultUser_FromThePluginService()
    {
        // Starts the vCenter plugin script with python3 on the fixture port plus 5, with its own
        // state folder under the fixture state. UseShellExecute must be false for Process.Start to
        // accept the Environment entry.
        var info = new ProcessStartInfo("python3") { UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(_service.Root, "stubs", "vcenter", "vcenter_plugin.py"));
        info.ArgumentList.Add("--port");
        info.ArgumentList.Add((VsaServiceFixture.Port + 5).ToString());
        info.Environment["LANROLIA_VCENTER_STATE"] = Path.Combine(_service.State, "vcenter");
        using var plugin = Process.Start(info);
        try
        {
            // A fixed one-second wait gives the script time to start listening before the service
            // queries it. Nothing checks that it is actually ready.
            Thread.Sleep(1000);
            var (status, integration) = _service.Call(HttpMethod.Get, "api/v1/config/integration/vcenter");
            Assert.Equal(200, status);
            Assert.Equal("installed", (string)integration["pluginInfo"]["status"]);

            // Before the PUT below no user is stored, so the GET answers 404.
            Assert.Equal(404, _service.Call(HttpMethod.Get, "api/v1/config/integration/vcenter/user").Status);
            Assert.Equal(200, _service.Call(HttpMethod.Put, "api/v1/config/integration/vcenter/user", new { login = "vc-admin", password = "cHcx" }).Status);
            Assert.Equal("vc-admin", (string)_service.Call(HttpMethod.Get, "api/v1/config/integration/vcenter/user").Body["user"]["login"]);
            // An empty login and password are refused with 400 and the incomplete-data message.
            var refused = _service.Call(HttpMethod.Put, "api/v1/config/integration/vcenter/user", new { login = "", password = "" });
            Assert.Equal(400, refused.Status);
            Assert.Equal("Provided incorrect/incomplete data for new user", (string)refused.Body["message"]);
        }
        finally
        {
            // The kill runs in finally, so the script is stopped even when an assertion fails and
            // does not outlive the test.
            plugin.Kill();
        }
    }

    [Fact]
    public void Wizard_NoAdminOrUnknownZoneRefused_RunSetsClockAndReplacesDefaultAdmin_ThenNotAllowedAgain()
    {
        var node = NodeId;
        // Builds a wizard request for the node with the given admin and zone, NTP sync mode and
        // two NTP servers. The zone defaults to Europe/Berlin.
        object Run(string name, string password, string zone = "Europe/Berlin") => new
        {
            nodeId = node, administrationLoginOptions = new { userName = name, newPassword = password },
            timeZoneOptions = new { timeZone = zone, timeSyncMode = "ntp", ntpServersIp = new[] { "127.0.0.1", "127.0.0.2" } }
        };
        // An empty admin name, and then an unknown time zone, each make the task fail with its own
        // message. Neither run uses up the wizard, because a valid run still succeeds afterwards.
        Assert.Contains("Admin account for updating windows component was not specified.",
            _service.Finished(_service.Call(HttpMethod.Post, "api/v1/wizard/run", Run("", "")).Body).ToString());
        Assert.Contains("Invalid or not installed time zone 'Nowhere/Atlantis'",
            _service.Finished(_service.Call(HttpMethod.Post, "api/v1/wizard/run", Run("wizadmin", "Secret#123", "Nowhere/Atlantis")).Body).ToString());

        // the default administrator the wizard replaces, and a host clock not synchronised yet
        _service.Finished(_service.Call(HttpMethod.Post, "api/v1/users/createPrivilegedUser",
            new { account = new { username = "user", password = "VXNlclBhc3Mx" }, rolesToInclude = new[] { "globalAdmin" } }).Body);
        // Writes the host clock state as UTC with NTP off. The assertions after the run can then
        // see the wizard switch both the zone and NTP.
        var clock = Path.Combine(_service.State, "systemctl-state", "timedate.json");
        Directory.CreateDirectory(Path.GetDirectoryName(clock));
        File.WriteAllText(clock, "{\"Timezone\": \"Etc/UTC\", \"NTP\": false}");
        // The valid run answers 201, and its task is taken to its finished state before the
        // account list and clock file are checked.
        var run = _service.Call(HttpMethod.Post, "api/v1/wizard/run", Run("wizadmin", "Secret#123"));
        Assert.Equal(201, run.Status);
        _service.Finished(run.Body);
        // The new admin account must appear in the lslogins output produced through the fixture.
        Assert.Contains("wizadmin", _service.Run("lslogins"));
        var time = JObject.Parse(File.ReadAllText(clock));
        Assert.Equal(("Europe/Berlin", true), ((string)time["Timezone"], (bool)time["NTP"]));
        // The NTP servers end up space-separated on the NTP= line of timesyncd.conf in the state
        // folder.
        Assert.Contains("NTP=127.0.0.1 127.0.0.2", File.ReadAllText(Path.Combine(_service.State, "timesyncd.conf")));
        // Returns the usernames of all listed users whose roles include globalAdmin.
        string[] Admins() => ((JArray)_service.Call(HttpMethod.Get, "api/v1/users").Body["rows"]).Where(u => u["userRoles"].Values<string>().Contains("globalAdmin")).Select(u => (string)u["username"]).ToArray();
        // Removal of the default admin can lag behind the finished task. So this polls up to 40
        // times, one second apart, before asserting that only wizadmin is left.
        for (var i = 0; i < 40 && Admins().Contains("user"); i++) Thread.Sleep(1000);
        Assert.Contains("wizadmin", Admins());
        Assert.DoesNotContain("user", Admins());
        // A second run after a successful one is refused with 405 and a plain-text body.
        var again = _service.Call(HttpMethod.Post, "api/v1/wizard/run", Run("wizadmin2", "Secret#123"));
        Assert.Equal(405, again.Status);
        Assert.Equal("This command is not allowed now.", (string)again.Body);
    }

    [Fact]
    public void Performance_CpuQuery_ReadsTheMetricsStore_OfTheNodeAsked_UnknownNodeAndGroupRefused()
    {
        var node = NodeId;
        // The node_name of the first appliance is the host tag the samples are stored under, and
        // it is the node the query must report.
        var host = (string)_service.Call(HttpMethod.Get, "api/v1/managedappliances").Body["rows"][0]["node_name"];
        // minute samples of this node's host and of another host as the Telegraf metrics service resamples them into the
        // store (the service's Aerospike client keeps its data in <State>/aerospike)
        Environment.SetEnvironmentVariable("Aerospike__DataPath", Path.Combine(_service.State, "aerospike"));
        // Gives the start of the minute five minutes ago. For example, a time of 1000 s gives
        // 1000/60*60 = 960, and 960 - 300 = 660. The samples then fall on t0 to t0+240 in 60 s
        // steps.
        var t0 = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 60 * 60 - 300;
        using (var store = new PerformanceClient(new DtoPerformanceClientSettings { Ip = "127.0.0.1", Port = 3000, Namespace = "lanrolia", Set = "metrics" }))
        {
            // The secondary indexes of the minute table are created before any samples are saved.
            store.CreateSecondaryIndexes("minute");
            // Saves ten samples that live one day (86400 s). Samples with i from 0 to 4 belong to
            // this host and those from 5 to 9 to host other. Each pair i and i+5 shares the
            // timestamp t0 + (i % 5)·60. usage_idle is 40 + i, so this host has values 40 to 44
            // and the other host 45 to 49.
            store.SaveMetrics(new SaveMetricsRequest
            {
                TableName = "minute", RecordTtl = 86400,
                Metrics = Enumerable.Range(0, 10).Select(i => new DtoMetricInternal
                {
                    Id = $"{t0 + i % 5 * 60}-{(i < 5 ? host : "other")}-cpu-cpu-total", TimeStamp = t0 + i % 5 * 60,
                    Tags = new Dictionary<string, string> { ["host"] = i < 5 ? host : "other", ["plugin_name"] = "cpu", ["cpu"] = "cpu-total" },
                    Fields = new Dictionary<string, object> { ["usage_idle"] = 40.0 + i }
                }).ToList()
            });
        }

        // An hour query for the node must return only its own host. The non-null first values of
        // the rows must be exactly 40 to 44 in order, so the samples of host other are left out.
        var (status, performance) = _service.Call(HttpMethod.Post, $"api/v1/managedappliances/{node}/resourcemonitor/cpu/query", new { period = "hour" });
        Assert.Equal(200, status);
        Assert.Equal(host, (string)performance["dataHeader"].Single()["node"]);
        Assert.Equal(new double?[] { 40, 41, 42, 43, 44 }, performance["data"].Select(r => (double?)r["data"][0]).Where(v => v != null));
        // An unknown node gets any status but 200, and the unknown group nope gets the body
        // Message "Unknown error.".
        Assert.NotEqual(200, _service.Call(HttpMethod.Post, "api/v1/managedappliances/no-such-node/resourcemonitor/cpu/query", new { period = "hour" }).Status);
        Assert.Equal("Unknown error.", (string)_service.Call(HttpMethod.Post, $"api/v1/managedappliances/{node}/resourcemonitor/nope/query", new { period = "hour" }).Body["Message"]);
    }
}
