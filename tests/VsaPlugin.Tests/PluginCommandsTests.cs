/*
 * Runs VSA plugin commands through PluginFixture.Run and checks their results: system services
 * listed and stopped, refused service changes, log settings and the log archive, and export and
 * import of the appliance configuration. All classes in the "VSA plugin" collection share one
 * fixture, so state left here, such as the stopped telegraf.service or an imported configuration,
 * stays for later tests in the collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using Xunit;

namespace VsaPlugin.Tests
{
    /// <summary>
    /// The VSA plugin's commands that have no REST route, run through the platform's dispatch.
    /// </summary>
    [Collection(PluginCollection.Name)]
    public class PluginCommandsTests
    {
        private readonly PluginFixture _plugin;

        public PluginCommandsTests(PluginFixture plugin) => _plugin = plugin;

        [Fact]
        public void SystemServices_ListedAndChanged_UnknownServiceRefused()
        {
            // A null name lists every service; a name gives just that service, with NOTFOUND
            // status if it is unknown.
            var result = _plugin.Run("GetSystemServices", (string)null);
            Assert.True(result.Successfully, result.Message);
            var telegraf = Assert.Single((IEnumerable<DtoSystemService>)result.Value, s => s.Id == "telegraf.service");
            Assert.Equal("Telegraf", telegraf.Title);

            Assert.True(_plugin.Run("ChangeServiceState", "telegraf.service", "stop").Successfully);
            var stopped = ((IEnumerable<DtoSystemService>)_plugin.Run("GetSystemServices", "telegraf.service").Value).Single(s => s.Id == "telegraf.service");
            Assert.Equal(DtoSystemServiceStatus.OFFLINE, stopped.Status);

            var unknown = Assert.Single((IEnumerable<DtoSystemService>)_plugin.Run("GetSystemServices", "nosuch.service").Value);
            Assert.Equal(DtoSystemServiceStatus.NOTFOUND, unknown.Status);
            // Both refusals come back as the result's Message.
            Assert.Equal("It is not allowed to remove 'sshd.service' from black list.", _plugin.Run("ChangeServiceState", "sshd.service", "stop").Message);
            Assert.Equal("System service 'telegraf.service' is explode. No action is allowed.", _plugin.Run("ChangeServiceState", "telegraf.service", "explode").Message);
        }

        [Fact]
        public void Logs_SettingsSetAndRead_SavedAsZip()
        {
            Assert.True(_plugin.Run("SetLogsSettings", new DtoLogSettings { LogLevel = 1 }).Successfully);
            // The level just set is read back, so SetLogsSettings must have stored it.
            Assert.Equal(1, ((DtoLogSettings)_plugin.Run("GetLogsSettings").Value).LogLevel);

            var saved = _plugin.Run("ZipAndSaveLogs", new DtoSaveZipLogsSettings());
            Assert.True(saved.Successfully, saved.Message);
            // On success Message holds the path of the saved archive.
            Assert.True(File.Exists(saved.Message));
        }

        [Fact]
        public void ApplianceConfiguration_ExportedAndImported_ImportRefusedOnceConfigured()
        {
            var exported = _plugin.Run("GetApplianceConfig");
            Assert.True(exported.Successfully, exported.Message);
            var configuration = (DtoStorageConfiguration)exported.Value;
            Assert.Equal(1, configuration.Version);
            // A pool named zfs7 is added so the import can be seen in a later export.
            configuration.Pools.Add(new DtoPoolConfiguration { Name = "zfs7" });

            var imported = (DtoApplainceConfigurationResponse)_plugin.Run("ImportApplianceConfig", configuration).Value;
            Assert.True(imported.OperationSuccess, imported.Message);
            Assert.Contains(((DtoStorageConfiguration)_plugin.Run("GetApplianceConfig").Value).Pools, p => p.Name == "zfs7");

            // The first import marks the appliance configured, so this second one is refused with
            // that message.
            var again = (DtoApplainceConfigurationResponse)_plugin.Run("ImportApplianceConfig", configuration).Value;
            Assert.False(again.OperationSuccess);
            Assert.Equal("Appliance configured", again.Message);
        }
    }
}
