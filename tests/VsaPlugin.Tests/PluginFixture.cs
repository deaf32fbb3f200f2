/*
 * Builds an in-process platform with the VSA plugin once per test collection. It puts the folders
 * under stubs/ on PATH, gives each tool's state variable a folder under State, and writes an
 * appsettings.json with its file paths moved into State. It then initializes the platform and
 * looks up the plugin, and Run sends commands through the platform's plugin service as a
 * synchronous caller does. Everything is set up in the constructor before Initialize, and Dispose
 * shuts the platform down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.DTO;
using LanroLia.Common.Services;
using LanroLia.Core;
using LanroLia.Core.Common.Authorization;
using LanroLia.Platform.Plugin.VSAManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VsaPlugin.Tests
{
    /// <summary>
    /// An in-process platform with the VSA plugin bound as 064 binds it (no REST provider), the host stand-ins of
    /// stubs/ on PATH and their state in a new folder; commands go through the platform's dispatch.
    /// </summary>
    public sealed class PluginFixture : IDisposable
    {
        public readonly string State = Path.Combine(Path.GetTempPath(), "vsa-plugin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Resolved from the compile-time path of this source file: tests/VsaPlugin.Tests, two
        /// folders up, is the folder that holds stubs and 064_MiveRelVSAManagement.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(SourceDirectory(), "..", ".."));
        private readonly PlatformService _platform = Singleton<PlatformService>.Instance;

        public PluginFixture()
        {
            // Prepending puts the accounts folder in the output and the tools under stubs/ ahead
            // of the host's programs with the same names.
            Environment.SetEnvironmentVariable("PATH", string.Join(":", Path.Combine(AppContext.BaseDirectory, "accounts"),
                Stub("network/bin"), Stub("hosttools/bin"), Stub("systemctl/bin"), Environment.GetEnvironmentVariable("PATH")));
            // The accounts' state stays where AccountsTests (run in parallel) may have put it.
            foreach (var (name, folder) in new[] { ("LANROLIA_ACCOUNTS_STATE", "accounts"), ("LANROLIA_NETWORK_STATE", "network"),
                         ("LANROLIA_HOSTTOOLS_STATE", "hosttools"), ("SWAPI_STATE_DIR", "swapi"), ("LANROLIA_SYSTEMCTL_STATE", "systemctl") })
                Environment.SetEnvironmentVariable(name, Environment.GetEnvironmentVariable(name) ?? Path.Combine(State, folder));

            // Starts from the plugin program's own settings and changes only the listed keys.
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(Root, "064_MiveRelVSAManagement", "appsettings.json")));
            foreach (var (key, value) in new Dictionary<string, string>
                     {
                         ["PersistStorageSettings:DataBaseFileName"] = Path.Combine(State, "platform.db"),
                         ["PersistStorageSettings:PluginDataBaseFileName"] = Path.Combine(State, "plugin.db"),
                         ["Storage:VolumesMountPath"] = Path.Combine(State, "volumes"),
                         ["GeneralOptions:HostsFile"] = Path.Combine(State, "hosts"),
                         ["SshManagement:ConfigFolder"] = Path.Combine(State, "ssh"),
                         ["NvmfTarget:SettingsPath"] = Path.Combine(State, "nvmf-target.conf"),
                         ["FileServices:ScriptsPath"] = Stub("fileservices"),
                     })
            {
                // Keys are "Section:Key" with one level; a missing section is created as an empty
                // object.
                var parts = key.Split(':');
                var section = (JObject)(settings[parts[0]] ??= new JObject());
                section[parts[1]] = value;
            }
            Directory.CreateDirectory(State);
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), settings.ToString());

            _platform.Initialize(Array.Empty<string>(), cfg =>
            {
                // Both services are registered before the plugin is bound; authorization uses the
                // access control provider UserManagementBuilder builds over the persist storage.
                cfg.RegisterService<ILogEventsService>(c => new LogEventsService(c.GetServiceInstance<IPersistService>().Storage));
                cfg.RegisterService<IAuthorizationProvider>(c => UserManagementBuilder.CreateInstance(c.PlatformParameters.AppConfig,
                    c.GetServiceInstance<IPersistService>().Storage, new HostDataProvider()).AccessControlProvider);
                cfg.PlatformComponents.Bind<VSAManagerPlugin>();
            });
            // The plugin's uid is looked up by name once and reused for every Run.
            Plugins = _platform.Services.GetService<IPluginsService>();
            PluginUid = Plugins.LookupPlugin(VSAManagerPlugin.PluginName);
        }

        public IPluginsService Plugins { get; }
        public ComponentUid PluginUid { get; }

        /// <summary>Runs a command of the VSA plugin as a caller does; the plugin's result.</summary>
        public DtoOperationResult Run(string command, params object[] args)
        {
            var response = Plugins.ExecuteCommand(PluginUid, command, CommandParameters.Create(CommandExecutionType.Synchronous, null, args));
            var result = response.GetResult<DtoOperationResult>();
            // A null result fails the test with the platform's error message instead of returning
            // null.
            Assert.True(result != null, response.ErrorMessage);
            return result;
        }

        private static string Stub(string folder) => Path.Combine(Root, "stubs", folder);

        /// <summary>
        /// CallerFilePath fills in this file's path at compile time, so the source tree must still
        /// be at that path when the tests run.
        /// </summary>
        private static string SourceDirectory([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

        public void Dispose() => _platform.Shutdown();
    }

    /// <summary>
    /// xUnit creates one PluginFixture for the collection and disposes it after the collection's
    /// last test.
    /// </summary>
    [CollectionDefinition(Name)]
    public class PluginCollection : ICollectionFixture<PluginFixture>
    {
        public const string Name = "VSA plugin";
    }
}
