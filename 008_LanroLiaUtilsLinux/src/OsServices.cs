using System;
using System.IO;
using System.Linq;

namespace LanroLia.Utils.Linux
{
    /// <summary>
    /// Operating system tasks done with the system's own tools: the ssh service, users and groups, shares.
    /// </summary>
    public static class OsServices
    {
        private const string SshService = "ssh";
        private const string SudoGroup = "sudo";

        /// <summary>
        /// VERSION_ID of /etc/os-release, e.g. 20.04.
        /// </summary>
        public static Version GetCurrentUbuntuOsVersion()
        {
            var versionId = File.ReadAllLines("/etc/os-release")
                .FirstOrDefault(l => l.StartsWith("VERSION_ID="))?
                .Substring("VERSION_ID=".Length).Trim('"');
            return Version.Parse(versionId.Contains('.') ? versionId : versionId + ".0");
        }

        public static void EnableSSH() => Systemctl("enable", SshService);

        public static void DisableSSH() => Systemctl("disable", SshService);

        public static void StartSSH() => Systemctl("start", SshService);

        public static void RestartSSH() => Systemctl("restart", SshService);

        public static void UnmaskSSH() => Systemctl("unmask", SshService);

        public static bool IsSshEnabled()
        {
            BashToShellAdapter.ExecuteBashCommand($"systemctl is-enabled {SshService}", out var exitCode, out _);
            return exitCode == 0;
        }

        /// <summary>
        /// Whether the ssh service is enabled.
        /// </summary>
        public static bool GetSshServiceState() => IsSshEnabled();

        /// <summary>
        /// Enables and starts the ssh service, or stops and disables it.
        /// </summary>
        public static void SetSshServiceState(bool enable)
        {
            Systemctl(enable ? "enable --now" : "disable --now", SshService);
        }

        public static void AddHomeDirectory(string username)
        {
            Execute($"mkhomedir_helper {Quote(username)}");
        }

        public static void AddUserToGroup(string username, string group)
        {
            Execute($"usermod -aG {Quote(group)} {Quote(username)}");
        }

        public static void RemoveUserFromGroup(string username, string group)
        {
            Execute($"gpasswd -d {Quote(username)} {Quote(group)}");
        }

        public static void AddUserToSudoGroup(string username) => AddUserToGroup(username, SudoGroup);

        public static void RemoveUserFromSudoers(string username) => RemoveUserFromGroup(username, SudoGroup);

        /// <summary>
        /// Shares the folder over SMB to the user, with this password.
        /// </summary>
        public static void ShareFolder(string shareName, string folderPath, string username, string password)
        {
            Execute($"mkdir -p {Quote(folderPath)}");
            Execute($"printf '%s\\n%s\\n' {Quote(password)} {Quote(password)} | smbpasswd -s -a {Quote(username)}");
            Execute($"printf '\\n[%s]\\n   path = %s\\n   valid users = %s\\n   read only = no\\n' {Quote(shareName)} {Quote(folderPath)} {Quote(username)} >> /etc/samba/smb.conf");
            Systemctl("restart", "smbd");
        }

        private static void Systemctl(string action, string service)
        {
            Execute($"systemctl {action} {service}");
        }

        /// <summary>
        /// Runs the command through bash; throws when it fails.
        /// </summary>
        private static void Execute(string command)
        {
            BashToShellAdapter.ExecuteBashCommandErrorCheck(command, out _, out _, true);
        }

        private static string Quote(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\"'\"'") + "'";
        }
    }
}
