/*
 * Exports the local appliance's configuration and imports a saved one, either from a request or
 * from a JSON file found at construction. An import runs a fixed sequence against the local node:
 * file shares into plugin storage, users plus their shadow password hashes, hostname and adapter
 * roles, joined appliances, then pools and volumes. Finally it clears the zero-day-wizard flag
 * that gates any import. Every step blocks on async work, and the first exception ends the
 * sequence and is reported in the response instead of being thrown.
 */
using NLog;
using System.Text.Json;
using LanroLia.Platform.Plugin.VSAManagement.VSA.ApplianceInfoHelper;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Configuration;
using LanroLia.Platform.Plugin.VSAManagement.VSA.DataProviders;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Database;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;
using LanroLia.Common.Command;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.Exceptions;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Common.Data.Model.Mapper;
using PluginPersist.Entities;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers;
using LanroLia.Utils.Extensions;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Storage.Management.Alerts;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using Newtonsoft.Json;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Configuration
{
    internal class ApplianceConfigurationManager : IApplianceConfigurationManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The import file sits in ImportConfig beside the executing assembly. After processing it
        /// is renamed to the .old name, so the next construction does not import it again.
        /// </summary>
        private const string ImportConfigFolder = "ImportConfig";
        private const string ConfigJsonFilename = "import_config.json";
        private const string ConfigJsonFilenameOld = "import_config.old";


        private IStorageManager _storageManager;
        private IFileSharesManager _fileSharesManager;

        private ComponentsModelMapper _mapper;
        private VsaPersistStorageEF _pluginStorage;
        private IPersistStorage _persistStorage;
        private IZeroDayWizardSettingsProvider _zeroDayWizardSettingsProvider;
        private CommonUserControllerFactory _userControllerFactory;
        private IPartnerServiceContextProvider _partnerServiceContextProvider;

        public ApplianceConfigurationManager(IStorageManager storageManager, IFileSharesManager fileSharesManager, ComponentsModelMapper mapper, VsaPersistStorageEF pluginStorage, IPersistStorage persistStorage, CommonUserControllerFactory commonUserControllerFactory, IPartnerServiceContextProvider partnerServiceContextProvider)
        {
            _storageManager = storageManager;
            _fileSharesManager = fileSharesManager;
            _mapper = mapper;
            _pluginStorage = pluginStorage;
            _persistStorage = persistStorage;
            _userControllerFactory = commonUserControllerFactory;
            _partnerServiceContextProvider = partnerServiceContextProvider;
            _zeroDayWizardSettingsProvider = new ZeroDayWizardSettingsProviderJson(_persistStorage);

            // Construction blocks until any pending import file has been processed, which can
            // include the whole import sequence.
            ImportConfigurationFromFile();
        }

        /// <summary>
        /// Pools, volumes and other appliance settings come from the local node, but file shares
        /// come from plugin storage, so the result mirrors what ImportFileShare saves.
        /// </summary>
        public async Task<DtoStorageConfiguration> GetApplianceConfiguration(ICommandContext commandContext)
        {
            var localNodeId = _storageManager.LocalStorageAppliance.Id;
            var applianceConfiguration = await _storageManager.StorageAppliances[localNodeId].GetApplianceConfiguration();
            var result = _mapper.Map<DtoStorageConfiguration>(applianceConfiguration);

            var fileSharesRaw = _pluginStorage.LoadObjects<DtoFileShare>().ToList();
            result.FileShares = _mapper.MapItems<DtoFileShareConfiguration>(fileSharesRaw, true).ToList();

            return result;
        }

        public DtoApplainceConfigurationResponse ImportApplianceConfiguration(DtoStorageConfiguration configuration, ICommandContext commandContext)
        {
            var response = new DtoApplainceConfigurationResponse();

            try
            {
                _logger.Info("Import appliance configuration: " + SensitiveDataHelper.ToJsonNew(configuration));

                // Both checks run before any change: only version 1 is accepted, and import is
                // refused once the wizard flag is false.
                ValidateVersion(configuration.Version);
                ValidateImportAllowed();

                // Steps are not rolled back. If one throws, earlier ones stay applied and the
                // wizard flag stays true, so a later import reruns every step over that partial
                // state.
                ImportFileShare(configuration);

                CreateUsersAsync(configuration.Users, commandContext).GetAwaiter().GetResult();
                ChangeNetworkSetting(configuration.Network, commandContext);
                AddAppliances(configuration.Appliances, commandContext);
                ImportPoolAndFolumes(configuration);
                // Clearing the flag last means only a fully successful import blocks further
                // imports.
                SetZeroDayWizardStatus();

                _logger.Info("Import appliance configuration finished.");

                response.OperationSuccess = true;
            }
            catch (Exception ex)
            {
                // Only the message reaches the response; the stack trace is logged at debug level.
                _logger.Error("Import appliance configuration failed: " + ex.Message);
                _logger.Debug("Import appliance configuration failed: " + ex.StackTrace);
                
                response.OperationSuccess = false;
                response.Message = ex.Message;
            }

            return response;
        }

        private void ImportConfigurationFromFile()
        {
            try
            {
                string jsonFilePath = GetImportFileFullPath(ConfigJsonFilename);
                string jsonFileOldPath = GetImportFileFullPath(ConfigJsonFilenameOld);
                
                // A missing file is the normal case and does nothing.
                if (File.Exists(jsonFilePath))
                {
                    _logger.Info("Import appliance configuration from file ...");
                    string jsonContent = File.ReadAllText(jsonFilePath);
                    var model = JsonConvert.DeserializeObject<ApplianceConfigurationModel>(jsonContent);

                    // The context comes from the partner-service provider, since no caller
                    // supplies one during construction.
                    ICommandContext commandContext = _partnerServiceContextProvider.GetCommandContextAsync().GetAwaiter().GetResult();
                    var response = ImportApplianceConfiguration(_mapper.Map<DtoStorageConfiguration>(model), commandContext);

                    _logger.Info($"Import appliance configuration from file finished [Result: {response.OperationSuccess}, Message: '{response.Message}']");

                    // Reached whenever ImportApplianceConfiguration returns, even with
                    // OperationSuccess false, because that method catches its own errors. If
                    // reading, deserializing or getting the context throws, the file stays and is
                    // retried on the next construction. File.Move also throws when the .old file
                    // already exists, which leaves the file in place.
                    File.Move(jsonFilePath, jsonFileOldPath);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Import appliance configuration from file failed: " + ex.Message);
                _logger.Debug("Import appliance configuration from file failed: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// For an assembly in /opt/app this gives /opt/app/ImportConfig/import_config.json.
        /// </summary>
        private string GetImportFileFullPath(string filename)
        {
            return Path.Combine(System.IO.Path.Combine(Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location),
                    ImportConfigFolder), 
                filename);
        }

        private void ValidateImportAllowed()
        {
            // Missing wizard settings count as false, so import is refused until the settings
            // exist with RunZeroDayWizard set.
            if (!GetZeroDayWizardStatus())
            {
                _logger.Error("Not reset if appliance configured");
                throw new OperationStatusException("Appliance configured", ResultCode.WRONG_CONFIGURATION);
            }
        }

        private void ValidateVersion(int version)
        {
            if (version != 1)
            {
                _logger.Error($"Wrong version [Version:{version}]");
                throw new OperationStatusException($"Wrong version [Version:{version}]", ResultCode.WRONG_CONFIGURATION);
            }
        }


        private bool GetZeroDayWizardStatus()
        {
            return _zeroDayWizardSettingsProvider.GetObject()?.RunZeroDayWizard ?? false;
        }

        /// <summary>
        /// Throws when the settings are missing, which fails the import after every other step has
        /// already run. The re-read value is returned and is expected to be false, but the caller
        /// ignores it.
        /// </summary>
        private bool SetZeroDayWizardStatus()
        {
            var settingsWizardObject = _zeroDayWizardSettingsProvider.GetObject();

            if (settingsWizardObject == null)
            {
                _logger.Error("Get Zero Day Wizard settings error.");
                throw new Exception("Get Zero Day Wizard settings error.");
            }
            else
            {
                settingsWizardObject.RunZeroDayWizard = false;

                _zeroDayWizardSettingsProvider.SetObject(settingsWizardObject);

                return _zeroDayWizardSettingsProvider.GetObject()?.RunZeroDayWizard ?? false;
            }
        }

        private void ImportFileShare(DtoStorageConfiguration configuration)
        {
            // A null or empty list skips this step; otherwise each share is mapped and saved one
            // by one.
            if (!configuration.FileShares.IsNullOrEmpty())
            {
                foreach (var share in configuration.FileShares)
                {
                    _logger.Info("Configure file share [" + share.Name + "]");

                    _pluginStorage.SaveObject(_mapper.Map<DtoFileShare>(share));
                }
            }
        }

        private void ImportPoolAndFolumes(DtoStorageConfiguration configuration)
        {
            _logger.Info("Configure pools and volumes");

            // The whole configuration is mapped into one request and handed to the local node in a
            // single call.
            var requestPool = _mapper.Map<DtoApplianceConfiguration>(configuration);

            var localNodeId = _storageManager.LocalStorageAppliance.Id;

            _storageManager.StorageAppliances[localNodeId].ImportApplianceConfiguration(requestPool);
        }

        private async Task CreateOrUpdateUserAsync(DtoUserConfiguration user, IUserController userController, ICommandContext commandcontext)
        {
            _logger.Info("Configure user [" + user.Name + "]");

            var localNodeId = _storageManager.LocalStorageAppliance.Id;

            var users = await userController.GetUsersAsync(localNodeId, commandcontext);

            // Users are matched by exact, case-sensitive name among the local node's users.
            var exisitingUser = users.FirstOrDefault(u => u.Name == user.Name);
            if (exisitingUser != null)
            {
                // An existing user is only edited with the configured role; its password is not
                // set here.
                var extendedUserCreationContext = new DtoPrivilegedUserEditContext
                {
                    UserIdentity = exisitingUser,
                    RolesToInclude = new List<DtoRoleType> { user.Type },
                };

                await userController.EditPrivilegedUserAsync(extendedUserCreationContext, commandcontext);
            }
            else
            {
                await CreateUserAsync(user, userController, commandcontext);
            }

            _logger.Info("Update password hash for the user [" + user.Name + "]");

            // Runs for new and existing users alike, so the imported hash replaces whatever
            // password the create step set from user.Password.
            ImportPasswordHelper.UpdatePasswordHash(user.Name, user.PasswordHash);
        }

        private async Task CreateUserAsync(DtoUserConfiguration user, IUserController userController, ICommandContext commandcontext)
        {
            var localNodeId = _storageManager.LocalStorageAppliance.Id;

            var extendedUserCreationContext = new DtoPrivilegedUserCreationContext
            {
                AccountCreationContext = new DtoUserCreationContext
                    {
                        NodeId = localNodeId,
                        Password = user.Password,
                        Username = user.Name
                    },
                RolesToInclude = new List<DtoRoleType> { user.Type },
            };

            await userController.CreatePrivilegedUserAsync(extendedUserCreationContext, commandcontext);
        }

        /// <summary>
        /// One controller serves all users, handled in list order. A null list throws, and the
        /// first failing user stops the rest.
        /// </summary>
        private async Task CreateUsersAsync(List<DtoUserConfiguration> Users, ICommandContext commandcontext)
        {
            var userController = _userControllerFactory.Create();
            foreach (var user in Users)
            {
                await CreateOrUpdateUserAsync(user, userController, commandcontext);
            }
        }
        
        private void ChangeNetworkSetting(DtoNetworkConfiguration configuration, ICommandContext commandContext)
        {
            _logger.Info("Configure hostname ['" + configuration.Hostname + "']");

            var localNodeId = _storageManager.LocalStorageAppliance.Id;
            // An empty hostname leaves the current one unchanged.
            if (!string.IsNullOrEmpty(configuration?.Hostname))
            {
                _storageManager.StorageAppliances[localNodeId].ChangeHostNetwokrSettings(configuration.Hostname, commandContext);
            }

            foreach (var adapter in configuration.Adapters)
            {
                _logger.Info("Configure network adapter [" + adapter.Name + "]");

                // The cast between the two role enums keeps the numeric value, so both enums must
                // give each role the same number.
                _storageManager.StorageAppliances[localNodeId].ChangeAdapterRole(adapter.Name, (LanroLia.Common.DTO.Appliance.Network.DtoNetworkAdapterRoleType)adapter.Role);
            }
        }

        /// <summary>
        /// Appliances are added one at a time with JoinPartners set, each blocking until done; a
        /// failure stops the ones after it.
        /// </summary>
        private void AddAppliances(List<DtoNodeConfiguration> appliances, ICommandContext commandContext)
        {
            foreach (var a in appliances)
            {
                _logger.Info("Configure appliance [" + a.IPaddress + "]");

                var applianceCreds = new DtoApplianceCredentials
                {
                    Ip = a.IPaddress,
                    Password = a.Password,
                    Username = a.User,
                    JoinPartners = true
                };

                _storageManager.AddStorageApplianceAsync(applianceCreds, commandContext).GetAwaiter().GetResult();
            }
        }
    }
}
