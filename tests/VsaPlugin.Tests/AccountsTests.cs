using System;
using System.IO;
using System.Linq;
using LanroLia.Utils.Linux.Pam;
using Xunit;

namespace VsaPlugin.Tests
{
    /// <summary>
    /// The Linux accounts of the VSA users through the PAM utilities, on the account tools' stand-in
    /// (stubs/accounts) put first on PATH with its state in a folder of the run.
    /// </summary>
    public class AccountsTests
    {
        static AccountsTests()
        {
            var stubs = Path.Combine(AppContext.BaseDirectory, "accounts");
            // Never reach the host's own account tools.
            if (!File.Exists(Path.Combine(stubs, "useradd")))
                throw new InvalidOperationException("The account tools' stand-in is missing from " + stubs);
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("LANROLIA_ACCOUNTS_STATE", Path.Combine(Path.GetTempPath(), $"accounts-{Guid.NewGuid()}"));
        }

        [Fact]
        public void A_created_user_is_listed_and_logs_in_with_its_password_only()
        {
            var pam = PamUtilsManager.Instance;
            pam.AddUser("alice", "secret'1", "Alice Doe", "alice@example.org");

            var listed = Assert.Single(pam.GetUsersInfo(), p => p.Username == "alice");
            Assert.Equal("Alice Doe", listed.FullName);
            Assert.Equal("alice@example.org", listed.Email);
            Assert.Equal("alice", pam.AuthenticateUser("alice", "secret'1", out _)?.Username);
            Assert.Null(pam.AuthenticateUser("alice", "wrong", out _));
            Assert.Throws<UsernameInUseException>(() => pam.AddUser("alice", "other", "", ""));
            pam.AddUser("bob", "-secret1", "Bob Roe", "bob@example.org");
            Assert.Equal("bob", pam.AuthenticateUser("bob", "-secret1", out _)?.Username);
        }
    }
}
