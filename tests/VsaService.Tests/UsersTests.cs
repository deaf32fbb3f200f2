/*
 * Exercises the user routes of the shared running service end to end. Each test posts through the
 * fixture's administrator client and expects 201, then polls the users listing until the change
 * appears or about ten seconds pass. Refusals that are still answered with 201 are checked by
 * sleeping two seconds and confirming that the listing is unchanged. All tests share one service
 * instance through the collection, so each test uses its own user names.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// The user jobs through api/v1/users (012 UsersController -> the VSA plugin's user commands -> the
/// Linux account provider over the accounts stand-in, the RBAC provider, the SSH configurator).
/// </summary>
[Collection(VsaServiceCollection.Name)]
public class UsersTests
{
    /// <summary>
    /// Shared by every test in the collection; its Client already carries the administrator's
    /// bearer token.
    /// </summary>
    private readonly VsaServiceFixture _service;

    public UsersTests(VsaServiceFixture service) => _service = service;

    [Fact]
    public void CreateUser_Listed_SecondWithSameNameRefused()
    {
        Create("ann", "AnnPass1", "Ann First");
        Assert.Equal("Ann First", WaitForUser("ann")?["fullName"]?.ToString());

        Create("ann", "AnnPass2", "Ann Second");
        // The duplicate create is still accepted with 201, so the refusal only shows as the first
        // full name staying; the pause lets the background job run before the re-read.
        Thread.Sleep(2000);
        Assert.Equal("Ann First", WaitForUser("ann")["fullName"].ToString());
    }

    [Fact]
    public void PrivilegedUser_WithRole_LogsIn_WrongPasswordOrNoRoleRefused()
    {
        CreatePrivileged("carl", "CarlPass1", "consoleUser");
        // Roles can appear after the row is listed, so the wait is for a non-empty role list.
        Assert.Contains("consoleUser", WaitForUser("carl", u => u["userRoles"].Any())["userRoles"].Values<string>());
        Assert.StartsWith("Bearer ", _service.Login("carl", "CarlPass1")["accessToken"]?.ToString());
        Assert.Null(_service.Login("carl", "wrong")["accessToken"]);

        // A user with no role can't log in even with the right password: the answer has no
        // accessToken.
        Create("nora", "NoraPass1", "");
        WaitForUser("nora");
        Assert.Null(_service.Login("nora", "NoraPass1")["accessToken"]);
    }

    [Fact]
    public void ChangeUserAccess_GivesRoles_KeepsTheEarlierOnes_ThenUserLogsIn()
    {
        Create("gina", "GinaPass1", "");
        var id = WaitForUser("gina")["userIdentity"];
        // The "user" field takes the whole userIdentity object as the listing returns it.
        Post("users/access/changeUserAccess", new { user = id, rolesToInclude = new[] { "consoleUser" }, rolesToExclude = new string[0] });
        WaitForUser("gina", u => u["userRoles"].Values<string>().Contains("consoleUser"));
        Post("users/access/changeUserAccess", new { user = id, rolesToInclude = new[] { "globalAdmin" }, rolesToExclude = new string[0] });
        // Including globalAdmin must add to the roles rather than replace them, so consoleUser is
        // still expected.
        Assert.Contains("consoleUser", WaitForUser("gina", u => u["userRoles"].Values<string>().Contains("globalAdmin"))["userRoles"].Values<string>());
        Assert.StartsWith("Bearer ", _service.Login("gina", "GinaPass1")["accessToken"]?.ToString());
    }

    [Fact]
    public void EditPrivilegedUser_ByAdmin_EditUserNotForOthers()
    {
        CreatePrivileged("erik", "ErikPass1", "globalAdmin");
        var id = WaitForUser("erik", u => u["userRoles"].Any())["userIdentity"];
        Post("users/editPrivilegedUser", new { userIdentity = id, fullName = "Erik Admin", email = "erik@example.com", rolesToInclude = new[] { "globalAdmin" } });
        var edited = WaitForUser("erik", u => u["fullName"]?.ToString() == "Erik Admin");
        // Exact array equality: after the edit, globalAdmin is the only role.
        Assert.Equal(new[] { "globalAdmin" }, edited["userRoles"].Values<string>());

        // EditUser edits only the caller's own account, not even an administrator edits another's.
        Post("users/editUser", new { userIdentity = id, fullName = "By Admin", email = "erik@example.com" });
        Thread.Sleep(2000);
        Assert.Equal("Erik Admin", WaitForUser("erik")["fullName"].ToString());
    }

    [Fact]
    public void AccessRules_ConsoleUser_ReadsAndEditsOwnAccount_MayNotCreateUsers()
    {
        CreatePrivileged("vera", "VeraPass1", "consoleUser");
        var id = WaitForUser("vera", u => u["userRoles"].Any())["userIdentity"];
        // A second client carries vera's own token, so these requests are judged by her roles
        // rather than the administrator's.
        using var vera = new HttpClient { BaseAddress = _service.Client.BaseAddress };
        vera.DefaultRequestHeaders.Add("Authorization", _service.Login("vera", "VeraPass1")["accessToken"].ToString());

        Assert.Equal(200, (int)vera.GetAsync("api/v1/users").Result.StatusCode);
        vera.PostAsync("api/v1/users/editUser", VsaServiceFixture.Json(new { userIdentity = id, fullName = "Vera Self", email = "vera@example.com" })).Wait();
        Assert.NotNull(WaitForUser("vera", u => u["fullName"]?.ToString() == "Vera Self"));
        var refused = vera.PostAsync("api/v1/users/createUser", VsaServiceFixture.Json(new { username = "victor", password = Base64("VictorPass1") })).Result;
        // A command the caller lacks access to comes back as 500, with the reason in the body.
        Assert.Equal(500, (int)refused.StatusCode);
        Assert.Contains("has no access to the command 'CreateUser'", refused.Content.ReadAsStringAsync().Result);
        Assert.DoesNotContain(Users(), u => u["username"]?.ToString() == "victor");
    }

    [Fact]
    public void ChangeUserSshAccess_AllowsTheUser()
    {
        // The SSH configurator writes one file per user into this folder, so the folder has to
        // exist first.
        Directory.CreateDirectory(Path.Combine(_service.State, "ssh", "sshd_config.d"));
        CreatePrivileged("sven", "SvenPass1", "consoleUser");
        // The row is cloned before nodeId is set, so the parsed listing row itself is not changed.
        var id = (JObject)WaitForUser("sven")["userIdentity"].DeepClone();
        id["nodeId"] = LocalNodeId();
        Post("users/access/changeUserSshAccess", new { userIdentity = id, allowSshConnection = true, enableSshService = false });
        WaitForUser("sven", u => (bool)u["hasSshAccess"]);
        Assert.Contains("AllowUsers sven", File.ReadAllText(Path.Combine(_service.State, "ssh", "sshd_config.d", "sshd_config_for_sven.conf")));
    }

    [Fact]
    public void RemoveUsers_RemovesUserAndAdministrator_OtherAdministratorDemoted_ConfiguredAdministratorStays()
    {
        Create("rita", "RitaPass1", "");
        CreatePrivileged("abel", "AbelPass1", "globalAdmin");
        CreatePrivileged("bea", "BeaPass1", "globalAdmin");
        var bea = WaitForUser("bea", u => u["userRoles"].Any())["userIdentity"];
        Post("users/access/changeUserAccess", new { user = bea, rolesToInclude = new string[0], rolesToExclude = new[] { "globalAdmin" } });
        Assert.NotNull(WaitForUser("bea", u => !u["userRoles"].Any()));
        Post("users/removeUsers", new[] { WaitForUser("rita")["userIdentity"], WaitForUser("abel", u => u["userRoles"].Any())["userIdentity"] });
        // Both removed users must disappear within the wait; demoted bea is not part of this
        // check.
        Assert.True(Wait(() => Users().All(u => u["username"]?.ToString() is not ("rita" or "abel"))));

        var admin = WaitForUser(VsaServiceFixture.AdminName)["userIdentity"];
        // Removing the configured administrator is answered 201, yet the account stays listed and
        // can still log in.
        Post("users/removeUsers", new[] { admin });
        Thread.Sleep(2000);
        Assert.NotNull(WaitForUser(VsaServiceFixture.AdminName));
        Assert.StartsWith("Bearer ", _service.Login(VsaServiceFixture.AdminName, VsaServiceFixture.AdminPassword)["accessToken"]?.ToString());
    }

    [Fact]
    public void CreateUser_EmptyNameOrPassword_BadRequest()
    {
        // Validation rejects an empty name or a missing password before any job, so Call is used,
        // because Post would demand 201.
        Assert.Equal(400, _service.Call(HttpMethod.Post, "api/v1/users/createUser", new { username = "", password = Base64("x1234567") }).Status);
        Assert.Equal(400, _service.Call(HttpMethod.Post, "api/v1/users/createUser", new { username = "nopass" }).Status);
    }

    private void Create(string name, string password, string fullName)
        => Post("users/createUser", new { username = name, password = Base64(password), fullName });

    private void CreatePrivileged(string name, string password, string role)
        => Post("users/createPrivilegedUser", new { account = new { username = name, password = Base64(password) }, rolesToInclude = new[] { role } });

    private void Post(string path, object body)
        => Assert.Equal(201, _service.Call(HttpMethod.Post, "api/v1/" + path, body).Status);

    private JToken[] Users() => _service.Call(HttpMethod.Get, "api/v1/users").Body["rows"].ToArray();

    /// <summary>The user's row once it is listed (and matches), or null after the wait.</summary>
    private JToken WaitForUser(string name, Func<JToken, bool> match = null)
    {
        JToken row = null;
        // The assignment inside the lambda keeps the last query's result, which is null if nothing
        // matched by the end. A null match compares the name only.
        Wait(() => (row = Users().FirstOrDefault(u => u["username"]?.ToString() == name && (match?.Invoke(u) ?? true))) != null);
        return row;
    }

    private static bool Wait(Func<bool> condition)
    {
        // The loop sleeps 250 ms after each failed check, up to 40 checks, so the wait runs about
        // ten seconds.
        for (var i = 0; i < 40; i++, Thread.Sleep(250))
            if (condition()) return true;
        return false;
    }

    /// <summary>
    /// Reads the node id from the appsettings.json next to the test binaries, the settings file the
    /// running service was started with.
    /// </summary>
    private static string LocalNodeId()
        => JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))["Storage"]["NodeId"].ToString();

    /// <summary>
    /// Password fields go to the service as base64 of their UTF-8 bytes, e.g. "x" becomes "eA==".
    /// </summary>
    private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
}
