/*
 * Reports the host's OS description, product version and health-service version through one shared
 * provider chosen by platform. GetApplianceInfoProvider creates a Linux or Windows subclass on the
 * first call and returns that same instance afterwards. The base class's properties call the
 * subclass's overrides on every read. The Linux provider runs shell commands and parses their
 * output, caching only the product version, while the Windows provider returns fixed strings.
 */
using System.Runtime.InteropServices;
using LanroLia.Utils.Linux;
using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ApplianceInfoHelper
{
    internal interface IApplianceInfoProvider
    {
        string OsDescription { get; }
        string ProductVersion { get; }
        string MiveRelHealthServiceVersion { get; }
    }

    internal abstract class ApplianceInfoProviderBase : IApplianceInfoProvider
    {
        /// <summary>
        /// These getters do no caching; each read reruns the override, which on Linux means running
        /// a shell command.
        /// </summary>
        public string OsDescription { get { return GetOsVersion(); } }
        public string ProductVersion { get { return GetProductVersion(); } }
        public string MiveRelHealthServiceVersion { get { return GetMiveRelHealthServiceVersion(); } }
        protected virtual string GetOsVersion()
        {
            return RuntimeInformation.OSDescription;
        }
        protected abstract string GetMiveRelHealthServiceVersion();
        protected abstract string GetProductVersion();

        private static IApplianceInfoProvider? _applianceInfoProviderInstance;

        /// <summary>
        /// Any OS other than Linux or Windows throws on every call, since no instance is ever
        /// stored.
        /// </summary>
        public static IApplianceInfoProvider GetApplianceInfoProvider()
        {
            if (_applianceInfoProviderInstance == null)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    _applianceInfoProviderInstance = new LinuxApplianceInfoProvider();
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    _applianceInfoProviderInstance = new WinApplianceInfoProvider();
                }
                else
                {
                    throw new Exception("Unsupported OS.");
                }
            }

            return _applianceInfoProviderInstance;
        }
    }

    internal class LinuxApplianceInfoProvider : ApplianceInfoProviderBase
    {
        private const string GetMiveRelHealthVersionCommand = "sudo /opt/MiveRel/MiveRelHealth/bin/nxagentd -v | sed -e 's/.*Version \\(.*\\)\\(Build\\)\\([[:space:]][[:digit:]]*\\)* .*/v.\\1\\2\\3/'";
        private const string GetOsVersionCommand = "hostnamectl";
        private const string GetMetaPackageVersionBashCommand = "dpkg -s miverel-san-and-nas | grep ^Version | awk '{print $2}'";

        private string? _metaPackageVersion = null;
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        protected override string GetMiveRelHealthServiceVersion()
        {
            return BashToShellAdapter.ExecuteBashCommandWithRedirectOutput(GetMiveRelHealthVersionCommand);
        }

        protected override string GetOsVersion()
        {
            var hostnameInfo = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput(GetOsVersionCommand);
            // '.' stops at a newline, so group 2 holds the rest of the "Operating System:" line;
            // for example, "  Operating System: X 1.0" gives "X 1.0" after Trim. Without such a
            // line the result is an empty string.
            var match = System.Text.RegularExpressions.Regex.Match(hostnameInfo, "(Operating System:)(.{2,})").Groups;

            if (match.Count > 2)
            {
                return match[2].Value.Trim();
            }

            return string.Empty;
        }

        protected override string GetProductVersion()
        {
            try
            {
                // The output is cached after the first command that returns, even if it is empty.
                // After a thrown exception the field stays null, so this call returns an empty
                // string and the next call retries.
                if (_metaPackageVersion == null)
                {
                    _metaPackageVersion = BashToShellAdapter
                        .ExecuteBashCommandWithRedirectOutput(GetMetaPackageVersionBashCommand)
                        .Replace("\n", "");

                    _logger.Info("metapackage version: " + _metaPackageVersion);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetCommandCenterVersion failed with error: " + ex.Message);
            }
            return _metaPackageVersion ?? string.Empty;
        }
    }

    internal class WinApplianceInfoProvider : ApplianceInfoProviderBase
    {
        protected override string GetMiveRelHealthServiceVersion()
        {
            return "v2.5 Build 2345";
        }

        protected override string GetProductVersion()
        {
            return "1.5.3456";
        }
    }
}
