/*
 * Connects the storage appliance to a vCenter plugin over REST. It reads the plugin settings once
 * from the "Integration:VCenter" configuration section and polls the plugin for its status. It
 * reads and changes the default vCenter user, forwards appliance environment changes, and drives
 * VMFS datastore lookup, validation, creation and rescan. Most calls go to the configured
 * PluginEndpoint, while datastore lookup and creation address a storage node's own management IPv4
 * address under the /vcenter/plugin prefix. Volume and network data come from the storage
 * manager's services and the storage nodes service, and a mapper built in the constructor converts
 * DTOs to plugin models. Long plugin operations return a remote task id that is tracked until
 * finished, and most failures are logged and turned into status codes, null results or Failed
 * results instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using ApplianceChangesModel = RENVITEC.InterfaceProvider.Rest.Api.Models.ApplianceChangesModel;
using DatastoreModel = RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes.DatastoreModel;
using LanroLia.Platform.Plugin.VSAManagement.DTO.VCenterPlugin;
using LanroLia.Platform.Plugin.VSAManagement.VSA;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.Storage.Services.VirtualVolumes;
using LanroLia.Utils.Communication;
using MiveRel.Service.Client.Common.Types;
using Localization = LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin.Localization;

namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    /// <summary>
    /// Its only state besides the injected services is the lazily read plugin configuration. Public
    /// methods read PluginConfig when they need an endpoint, a flag or a URL, so the configuration
    /// is read on the first such call and the same result is reused for the lifetime of the
    /// instance.
    /// </summary>
    internal class VCenterPluginManager : IVCenterPluginManager
    {
        /// <summary>
        /// Public so the same NLog logger name can be referenced outside the class; the instance
        /// Logger below is created from it.
        /// </summary>
        public const string VCENTER_PLUGIN_LOGGER_NAME = "vCenter.Plugin";
        private readonly ILogger Logger = LogManager.GetLogger(VCENTER_PLUGIN_LOGGER_NAME);

        // Plugin URLs
        private const string API_DATASTORES_FIND = "/api/v1/datastores/findDatastoreByVirtualDevice";
        /// <summary>
        /// Paths without the /vcenter/plugin prefix are appended to the configured PluginEndpoint
        /// by RestClient; datastore lookup, plugin info, default user, environment change and
        /// rescan requests use them.
        /// </summary>
        private const string API_DATASTORES_CREATE_VMFS = "/api/v1/datastores/createVmfs";
        private const string API_PREPARE_FOR_UPGRADE = "/api/v1/prepareForUpgrade";
        private const string API_ENVIRONMENT_CHANGED = "/api/v1/environmentChanged";
        private const string API_PLUGIN_ROOT = "/api/v1/";
        private const string API_DEFAULT_USER = "/api/v1/defaultVCenterUser";
        private const string API_PLUGIN_INFO = "/api/v1/pluginInfo";
        private const string API_DATASTORES_RESCAN = "/api/v1/datastores/rescan";

        /// <summary>
        /// The external paths repeat the plugin API under the /vcenter/plugin prefix and are
        /// combined with an https host built at call time from a node's IP address, so a particular
        /// appliance can be reached through its own host instead of the configured endpoint.
        /// </summary>
        private const string EXTERNAL_API_PLUGIN = "/vcenter/plugin";
        private const string EXTERNAL_API_PLUGIN_INFO = "/vcenter/plugin/api/v1/pluginInfo";
        private const string EXTERNAL_API_PLUGIN_DATASTORE_FIND = "/vcenter/plugin/api/v1/datastores/findDatastoreByVirtualDevice";
        private const string EXTERNAL_API_PLUGIN_CREATE_VMFS = "/vcenter/plugin/api/v1/datastores/createVmfs";

        private readonly LanroLia.Common.Task.ITaskManager _taskManager;
        private readonly IConfigurationRoot _configurationRoot;
        /// <summary>
        /// Wraps ReadPluginConfiguration. ReadPluginConfiguration catches binding errors and
        /// returns a disabled configuration instead, so a bad configuration file normally shows up
        /// as a disabled plugin rather than as an exception on first access.
        /// </summary>
        private readonly Lazy<PluginConfiguration> _pluginConfigInstance;
        /// <summary>
        /// Built from ComponentsModelMapper plus the plugin mapping profile; it maps in both
        /// directions between the service DTOs and the plugin REST models, including user,
        /// datastore, plugin info and appliance changes.
        /// </summary>
        private readonly IModelsMapper _mapper;
        private readonly IVirtualVolumeManagementService _virtualVolumesService;
        private readonly INetworkManagementService _nodeNetworkService;
        private readonly IVSAManagement _storageNodesService;
        private readonly IStorageManager _storageManager;

        /// <summary>
        /// Reading this property is what triggers the configuration read; every later read returns
        /// the same instance held by the Lazy.
        /// </summary>
        public PluginConfiguration PluginConfig { get => _pluginConfigInstance.Value; }

        /// <summary>
        /// Does no I/O: the configuration is only wrapped in a Lazy, and the two storage services
        /// are pulled from storageManager, which therefore must not be null or the constructor
        /// throws.
        /// </summary>
        public VCenterPluginManager(IStorageManager storageManager,
                                    IVSAManagement storageNodesService,
                                    LanroLia.Common.Task.ITaskManager taskManager,
                                    IConfigurationRoot configurationRoot)
        {
            _configurationRoot = configurationRoot;
            // The true flag selects thread-safe initialization, so concurrent first reads of
            // PluginConfig run ReadPluginConfiguration only once and share one result.
            _pluginConfigInstance = new Lazy<PluginConfiguration>(() => 
            {
                return ReadPluginConfiguration();
            }, true);

            _taskManager = taskManager;
            // AllowNullCollections keeps null collection members null after mapping instead of
            // replacing them with empty collections, which matters for members such as the
            // plugin's alternate IP list.
            _mapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new VCenterPluginMappingProfile());
                cfg.AllowNullCollections = true;
            }));

            _storageManager = storageManager;
            _storageNodesService = storageNodesService;

            // Both service references are read once here; later calls use these cached references,
            // so replacing them on the storage manager afterwards has no effect on this instance.
            _virtualVolumesService = _storageManager.VirtualVolumeManagementService;
            _nodeNetworkService = _storageManager.NetworkManagementService;
        }

        /// <summary>
        /// Waits for the appliance changes task named by changesTaskId and posts the mapped changes
        /// to the environmentChanged route. The post happens only if that task ran to completion
        /// and its result also reports completion. Any exception inside the try, including one from
        /// the task lookup, the wait or the REST call, is logged and not rethrown.
        /// </summary>
        public async Task NotifyApplianceChangesAsync(string changesTaskId, 
                                                      DtoApplianceChanges changes, 
                                                      ICommandContext context)
        {
            // The configured flag is checked before anything else, so with the plugin disabled the
            // changes task is not waited on and nothing is logged.
            if (!PluginConfig.PluginEnabled)
                return;

            Logger.Info($"[Plugin] Notified about appliance changes");

            try
            {
                if (changes == null)
                {
                    Logger.Warn("No appliance changes specified. Notification has not been sent to plugin");
                    return;
                }

                LanroLia.Common.Task.IAsyncTask<object> changesTask = _taskManager.GetTask(changesTaskId);
                // WaitForComplete blocks, so it runs on a pool thread through Task.Run and the
                // caller's async flow is not held on its own thread while the changes task
                // finishes.
                await Task.Run(() => { return changesTask.WaitForComplete(); });

                // Two checks are needed: the task itself must have run to completion, and its
                // result object must also report completion; failing either one means the plugin
                // is not told about the changes.
                if (changesTask.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    Logger.Warn($"VSA appliance changes task failed. Error('{changesTask.Result.ErrorMessage}'). Notification has not been sent to plugin");
                    return;
                }

                if (!changesTask.Result.IsCompleted())
                {
                    Logger.Warn($"VSA appliance changes task failed. Error('{changesTask.Result.ErrorMessage}'). Notification has not been sent to plugin");
                    return;
                }

                // The management interface value is printed only when it changed; otherwise the
                // log shows false in its place, while the name and time zone entries show only
                // whether they changed.
                Logger.Info($"Notify plugin about the environment changes " +
                                $"[ManagmentInterface:'{(changes.ManagementInterfaceChanged ? changes.ManagementInterface : (object)false)}', " +
                                $"ApplianceName:'{changes.ApplianceNameChanged}', TimeZone:'{changes.TimeZoneChanged}']");


                // The POST is synchronous and its response is not inspected; an HTTP failure can
                // only surface as an exception, which the catch below logs.
                RestClient.POST(PluginConfig.PluginEndpoint,
                                    API_ENVIRONMENT_CHANGED,
                                    _mapper.Map<ApplianceChangesModel>(changes));
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to notify plugin about the environment changes. Error ('{ e.Message }')");
            }
        }

        /// <summary>
        /// Passes zero attempts, which makes TryGetPluginInfoAsync return the configured values at
        /// once without contacting the plugin. PluginInfo and VCenterPluginPageUrl therefore stay
        /// unset, and PluginSetupEndpoint is the raw configured path rather than an absolute URL.
        /// </summary>
        public async Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoFastAsync(ICommandContext context)
        {
            return await TryGetPluginInfoAsync(new DtoAttemptParams { attemptNumber = 0, pauseSecBetweenAttempt = 0}, context);
        }

        public async Task<DtoVCenterPluginIntegrationInfo> TryGetExternalPluginInfoAsync(string applianceIp,
            DtoAttemptParams pars,
            ICommandContext context)
        {
            var attemptNumber = pars.attemptNumber;
            var pauseSecBetweenAttempt = pars.pauseSecBetweenAttempt;

            Exception ex = null;
            VCenterPluginInfo pluginInfo = null;
            // Uses https on the default port of the given IP; the same IP is later passed to
            // PluginDynamicSetupEndpoint, so the returned setup URL points at that appliance
            // rather than at the local management address.
            string pluginEndpoint = $"https://{applianceIp}";

            // Example with attemptNumber 3 and a 5 s pause, all attempts throwing: the first try
            // leaves 2 attempts, logs and waits 5 s; the second leaves 1 and waits again; the
            // third leaves 0, logs that the plugin is disabled, and the loop ends without waiting.
            while (attemptNumber > 0)
            {


                --attemptNumber;

                try
                {
                    pluginInfo = await Task.Run(() =>
                    {
                        // PluginRestClient with UseConsoleWebCertificate is used here instead of
                        // RestClient, because the request goes to another appliance addressed by
                        // IP and not to the configured endpoint.
                        return PluginRestClient.Get<VCenterPluginInfo>(pluginEndpoint, EXTERNAL_API_PLUGIN_INFO, PluginRestClient.PluginCertificateUsageType.UseConsoleWebCertificate);
                    });

                    // An empty response skips the retry bookkeeping below through continue, so the
                    // next attempt starts at once with no pause and no "not responding" message.
                    if (pluginInfo == null)
                    {
                        Logger.Info($"Invalid response from appliance node '{applianceIp}'. Error ('Empty response')");
                        continue;
                    }

                    Logger.Info($"Plugin info: [" +
                                            $"ver:'{pluginInfo.Version}', vCenterIP:'{pluginInfo.VCenterIp}', " +
                                            $"vCenterFQDN:'{pluginInfo.VCenterFQDN ?? "undefined"}', " +
                                            $"vCenterFQDNpreferable:'{pluginInfo.VCenterPreferFqdn}' Status:'{pluginInfo.Status}'" +
                                        $"]"
                                        );

                    // A valid response ends polling early; the remaining attempts are not used.
                    break;
                }
                catch (Newtonsoft.Json.JsonSerializationException e)
                {
                    Logger.Info($"Invalid response from vCenter plugin '{applianceIp}'. * Plugin is disabled *. Error ('{e?.Message ?? "unknown"}')");
                }
                catch (Exception e)
                {
                    ex = e;
                }

                if (ex != null)
                {
                    if (attemptNumber > 0)
                    {
                        Logger.Info($"vCenter plugin from appliance '{applianceIp}' is not responding " +
                            $"[NumAttemptToWaitPluginReady='{attemptNumber}']. Error ('{ex.Message ?? "unknown"}') ");

                        if (pauseSecBetweenAttempt > 0)
                            await Task.Delay(TimeSpan.FromSeconds(pauseSecBetweenAttempt));
                    }
                    else
                    {
                        Logger.Info($"vCenter plugin from appliance '{applianceIp}' is not responding. " +
                                       $"* Plugin is disabled *. Error ('{ex.Message ?? "unknown"}') ");
                    }

                }

                // Cleared so that a later attempt ending in an empty or undeserializable response
                // does not pause or log again because of this attempt's exception.
                ex = null;
            }

            //  *Always* returns an instance

            return new DtoVCenterPluginIntegrationInfo
            {
                PluginEnabled = true,
                PluginEndpoint = pluginEndpoint,
                PluginSetupEndpoint = await PluginDynamicSetupEndpoint(applianceIp),
                PluginSetupWizardUrl = PluginConfig.PluginSetupWizardUrl,
                VCenterPluginPageUrl = pluginInfo?.VCenterPluginUrl,
                PluginInfo = _mapper.Map<DtoVCenterPluginInfo>(pluginInfo)
            };
        }




        /// <summary>
        /// Polls the configured endpoint's pluginInfo route up to pars.attemptNumber times. Zero
        /// attempts returns the raw configuration without a request. A plugin disabled in
        /// configuration or with no endpoint is not polled and keeps its configured flag. Otherwise
        /// PluginEnabled starts from the configuration, becomes true on a valid response and false
        /// when the last attempt throws. An absolute PluginSetupEndpoint is built only when the
        /// final flag is true.
        /// </summary>
        public async Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoAsync(
            DtoAttemptParams pars,
            ICommandContext context)
        {
            var attemptNumber = pars.attemptNumber;
            var pauseBetweenAttemptInSec = pars.pauseSecBetweenAttempt;

            bool do_poll = true;
            bool isPluginEnabled = PluginConfig.PluginEnabled;
            Exception ex = null;

            // Exactly zero returns early. A negative count passes this test but never enters the
            // loop, so that case returns the configured flag with a dynamically built setup
            // endpoint and no plugin info.
            if (attemptNumber == 0)
            {
                return new DtoVCenterPluginIntegrationInfo
                {
                    PluginEnabled = isPluginEnabled,
                    PluginEndpoint = PluginConfig.PluginEndpoint,
                    PluginSetupEndpoint = PluginConfig.PluginSetupEndpoint,
                    PluginSetupWizardUrl = PluginConfig.PluginSetupWizardUrl
                };
            }

            // ReadPluginConfiguration only accepts an enabled configuration with a PluginEndpoint,
            // so in practice the empty-endpoint test matters for a configuration that was disabled
            // anyway.
            if (!isPluginEnabled || string.IsNullOrEmpty(PluginConfig.PluginEndpoint))
            {
                do_poll = false;

                Logger.Info($"Plugin configured as disabled");
            }

            VCenterPluginInfo pluginInfo = null;
            string pluginEndpoint = PluginConfig.PluginEndpoint;

            Logger.Info($"Plugin endpoint is '{pluginEndpoint}'");

            // Example with DEFAULT_INFO_ATTEMPT (1 attempt, 5 s pause) and the plugin enabled: one
            // GET is made; if it throws, attemptNumber is already 0, so no pause happens and
            // isPluginEnabled becomes false.
            while (do_poll && attemptNumber > 0)
            {
                --attemptNumber;

                try
                {
                    pluginInfo = await Task.Run(() =>
                    {
                        return RestClient.Get<VCenterPluginInfo>(pluginEndpoint, API_PLUGIN_INFO);
                    });

                    // An empty response leaves isPluginEnabled at its configured value, so with an
                    // enabled configuration the result can report enabled while PluginInfo is
                    // empty.
                    if (pluginInfo == null)
                    {
                        Logger.Info($"Invalid response from vCenter plugin '{pluginEndpoint}'. * Plugin is disabled *. Error ('Empty response')");
                        continue;
                    }

                    Logger.Info($"Plugin info: [" +
                                            $"ver:'{pluginInfo.Version}', vCenterIP:'{pluginInfo.VCenterIp}', " +
                                            $"vCenterFQDN:'{pluginInfo.VCenterFQDN ?? "undefined"}', " +
                                            $"vCenterFQDNpreferable:'{pluginInfo.VCenterPreferFqdn}' Status:'{pluginInfo.Status}'" +
                                        $"]"
                                        );

                    // A valid response overrides the configured flag, so a plugin that answers is
                    // reported as enabled.
                    isPluginEnabled = true;
                    break;
                }
                catch (JsonSerializationException e)
                {
                    Logger.Info($"Invalid response from vCenter plugin '{pluginEndpoint}'. Error ('{e?.Message ?? "unknown"}')");
                }
                catch (Exception e)
                {
                    ex = e;
                }

                if (ex != null)
                {
                    if (attemptNumber > 0)
                    {
                        Logger.Info($"vCenter plugin '{PluginConfig.PluginEndpoint}' is not responding " +
                            $"[NumAttemptToWaitPluginReady='{attemptNumber}']. Error ('{ex.Message ?? "unknown"}') ");

                        if (pauseBetweenAttemptInSec > 0)
                            await Task.Delay(TimeSpan.FromSeconds(pauseBetweenAttemptInSec));
                    }
                    else
                    {
                        Logger.Info($"vCenter plugin '{PluginConfig.PluginEndpoint}' is not responding. Error ('{ex.Message ?? "unknown"}') ");

                        // Only a thrown error on the last attempt disables the plugin in the
                        // result; errors on earlier attempts followed by a success do not.
                        isPluginEnabled = false;
                    }

                }

                // Cleared for the same reason as in TryGetExternalPluginInfoAsync, so an exception
                // is handled only in the attempt that raised it.
                ex = null;
            }

            //  *Always* returns an instance

            return new DtoVCenterPluginIntegrationInfo
            {
                PluginEnabled = isPluginEnabled,
                PluginEndpoint = pluginEndpoint,
                PluginSetupEndpoint = isPluginEnabled ? (await PluginDynamicSetupEndpoint()) : null,
                PluginSetupWizardUrl = PluginConfig.PluginSetupWizardUrl,
                VCenterPluginPageUrl = pluginInfo?.VCenterPluginUrl,
                PluginInfo = _mapper.Map<DtoVCenterPluginInfo>(pluginInfo)
            };
        }

        /// <summary>
        /// Uses the shared DEFAULT_INFO_ATTEMPT: one attempt, whose 5 s pause is never reached
        /// because the only attempt is also the last one.
        /// </summary>
        public async Task<DtoVCenterPluginIntegrationInfo> GetPluginInfoAsync(ICommandContext context)
        {
            return await TryGetPluginInfoAsync(DEFAULT_INFO_ATTEMPT, context);
        }

        /// <summary>
        /// Reads the default user from the configured endpoint, and exceptions from the request are
        /// turned into responses instead of being rethrown. Success gives OK with the mapped user.
        /// A RestApiException keeps the plugin's HTTP status and replaces its message with fixed
        /// text from GetErrorMessageFromStatusCode, which is empty for codes not in that table. Any
        /// other exception becomes InternalServerError carrying the exception's own message.
        /// </summary>
        public async Task<DtoVCenterUserResponse> GetDefaultVCenterUserAsync(ICommandContext context)
        {
            Logger.Info($"Requesting plugin information about default vCenter user");

            try
            {
                // RestClient.Get is synchronous, so it runs on a pool thread through Task.Run; a
                // failure there reaches the catches below through the await.
                VCenterUser res = await Task.Run(() =>
                {
                    return RestClient.Get<VCenterUser>(PluginConfig.PluginEndpoint, API_DEFAULT_USER);
                });

                Logger.Info($"Information about default vCenter user achieved successfully");
                return new DtoVCenterUserResponse {
                    StatusCode = HttpStatusCode.OK,
                    User = _mapper.Map<DtoVCenterUser>(res)
                };
            }
            catch (RestApiException e)
            {
                Logger.Error($"Failed to get plugin information about default vCenter user. " +
                    $"Error: {e.Message}, ErrorCode: {e.ErrorCode}");

                // The text returned to the caller comes from the status code, not from e.Message,
                // which is only logged.
                string str = GetErrorMessageFromStatusCode(e.ErrorCode);

                return new DtoVCenterUserResponse
                {
                    StatusCode = e.ErrorCode,
                    Message = str
                };
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to get plugin information about default vCenter user. Error: {e.Message}");

                return new DtoVCenterUserResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Message = e.Message
                };
            }
        }

        /// <summary>
        /// Sends the mapped user with PUT to the same route that is used for reading it. Error
        /// handling mirrors GetDefaultVCenterUserAsync, and a success response carries only the OK
        /// status with no user data.
        /// </summary>
        public async Task<DtoVCenterPluginResponse> ChangeDefaultVCenterUserAsync(DtoVCenterUser user,
            ICommandContext context)
        {
            Logger.Info($"Changing plugin information about default vCenter user");

            try
            {
                // The PUT returns nothing, so a failure can only be reported here as an exception
                // from the REST client.
                await Task.Run(() =>
                {
                    RestClient.PUT(PluginConfig.PluginEndpoint,
                        API_DEFAULT_USER, _mapper.Map<VCenterUser>(user));
                });

                Logger.Info($"Information about default vCenter user changed successfully");

                return new DtoVCenterPluginResponse
                {
                    StatusCode = HttpStatusCode.OK
                };
            }
            catch (RestApiException e)
            {
                Logger.Error($"Failed to change plugin information about default vCenter user. " +
                    $"Error: {e.Message}, ErrorCode: {e.ErrorCode}");

                string str = GetErrorMessageFromStatusCode(e.ErrorCode);

                return new DtoVCenterPluginResponse
                {
                    StatusCode = e.ErrorCode,
                    Message = str
                };
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to change plugin information about default vCenter user. Error: {e.Message}");
                return new DtoVCenterPluginResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Message = e.Message
                };
            }
        }

        /// <summary>
        /// Reads the vCenter plugin configuration
        /// </summary>
        private PluginConfiguration ReadPluginConfiguration()
        {
            // Runs once, from the Lazy factory. A missing root, a missing Integration section, a
            // binding exception or a failed ValidatePluginConfiguration all return the disabled
            // default ret, so a misconfigured file disables the plugin rather than failing the
            // service.
            Logger?.Info($"Reading plugin configuration ...");

            IConfigurationRoot config = _configurationRoot;

            // Fallback returned on every failure path: disabled, with no endpoints and no wizard
            // URL.
            PluginConfiguration ret = new PluginConfiguration
            {
                PluginEnabled = false,
                PluginEndpoint = null,
                PluginSetupEndpoint = null,
                PluginSetupWizardUrl = null
            };

            if (config == null)
            {
                Logger?.Info($"No configuration found for vCenter. * Plugin is disabled *. Error ('Root configuration section is 'null')");
                return ret;
            }

            IConfigurationSection intergrationSection = config.GetSection("Integration");
            if (!intergrationSection.Exists())
            {
                Logger?.Info($"No configuration section found for vCenter. * Plugin is disabled *.");
                return ret;
            }

            PluginConfiguration configuration = new PluginConfiguration();

            try
            {
                // Binds the Integration:VCenter child section onto a fresh PluginConfiguration; a
                // missing VCenter child leaves the properties as the type initializes them, and
                // that object still goes through validation.
                intergrationSection.Bind("VCenter", configuration);
                if (!ValidatePluginConfiguration(configuration))
                {
                    Logger?.Info($"Wrong configuration provided for vCenter. * Plugin is disabled *.");
                    return ret;
                }

                // A valid but disabled configuration is still returned as read, so its URLs remain
                // available to callers such as TryGetPluginInfoAsync with zero attempts.
                if (!configuration.PluginEnabled)
                    Logger?.Info($"Plugin is disabled");
            }
            catch (Exception e)
            {
                Logger?.Info($"Invalid configuration found for vCenter. Error ('{e.Message ?? "unknown"}'). * Plugin is disabled *");
                return ret;
            }

            return configuration;
        }

        /// <summary>
        /// An enabled configuration must name both PluginSetupEndpoint and PluginEndpoint; a
        /// disabled one passes whatever its URLs are. Example: enabled with PluginEndpoint set but
        /// PluginSetupEndpoint empty fails, and ReadPluginConfiguration then falls back to the
        /// disabled default.
        /// </summary>
        private bool ValidatePluginConfiguration(PluginConfiguration pluginConfig)
        {
            if (pluginConfig == null)
            {
                Logger?.Warn($"No configuration found for vCenter");
                return false;
            }
            if (pluginConfig.PluginEnabled)
            {
                if (string.IsNullOrEmpty(pluginConfig.PluginSetupEndpoint))
                {
                    Logger?.Warn($"Plugin enabled but the 'PluginSetupEndpoint' is not configured");
                    return false;
                }

                if (string.IsNullOrEmpty(pluginConfig.PluginEndpoint))
                {
                    Logger?.Warn($"Plugin enabled but the 'PluginEndpoint' is not configured");
                    return false;
                }
            }

            return true;
        }

        private async Task<string> PluginDynamicSetupEndpoint(string applianceIp = null)
        {
            Logger.Info($"Build the plugin setup endpoint ...");

            string pluginSetupEndpoint = PluginConfig.PluginSetupEndpoint;

            string hostIp = applianceIp;

            if (string.IsNullOrEmpty(hostIp))
            {
                DtoNetworkAdapter ifc = null;
                try
                {
                    ifc = await _nodeNetworkService.GetManagementAdapter();
                    // The ?. covers only a null adapter; an adapter whose IPv4Properties is null
                    // throws here, and the catch below logs it and leaves hostIp null.
                    hostIp = ifc?.IPv4Properties.IpAddress;
                }
                catch (Exception e)
                {
                    Logger.Error($"Failed getting management interface! Error ('{e.Message}')");
                }

                // Only logs; the null host makes the check below return null.
                if (hostIp == null)
                {
                    Logger.Warn($"No configured management interface found! *** Plugin is disabled  ***");
                }
            }

            if (!string.IsNullOrEmpty(hostIp) && !string.IsNullOrEmpty(pluginSetupEndpoint))
            {
                pluginSetupEndpoint = UriHelper.BuildAbsolute("https", new HostString(hostIp), pluginSetupEndpoint);
            }
            else
            {
                pluginSetupEndpoint = null;
            }

            Logger.Info($"Plugin setup endpoint is '{(pluginSetupEndpoint ?? "undefined")}'");

            return pluginSetupEndpoint;
        }

        /// <summary>
        /// Finds the VMFS datastore the plugin associates with a virtual volume, which the plugin
        /// identifies by the volume's serial and iSCSI target. Returns it mapped, or null when the
        /// volume is missing or any call fails. The request carries the caller's plugin UI session
        /// as the vmware-api-gateway-url and vmware-api-session-id headers.
        /// </summary>
        public async Task<DtoDatastore> CheckDiskAssociatedVmfsStorageAsync(string nodeId,
                                                                       string volumeId,
                                                                       DtoPluginUISession session,
                                                                       ICommandContext context)
        {
            DtoDatastore datastoreResult = null;

            Logger.Info($"Lookup VMFS datastore associated with virtual volume [ID:'{volumeId}', NodeID:'{nodeId}']");

            try
            {
                var  
                    virtualVolumes = await _virtualVolumesService.GetVirtualVolumesAsync(nodeId, false, context);
                // Matching is by exact Id; an unknown volumeId returns null after a warning,
                // without contacting the plugin.
                var virtualVolume = virtualVolumes.ToArray().FirstOrDefault(volume => volume.Id == volumeId);

                if (virtualVolume == null)
                {
                    Logger.Warn($"Virtual volume '{volumeId}' not found!");
                    return datastoreResult;
                }

                Logger.Info($"Virtual volume '{volumeId}' has been found. " +
                                $"[SerialId:'{virtualVolume.SerialId}', IscsiTarget:'{virtualVolume.IscsiLun}']");


                // The node is fetched to find an up Management adapter with IPv4; the first such
                // address is used, and a missing node or adapter leaves nodeManagementIface null.
                var node = (await _storageNodesService.GetStorageNodes(nodeId, true, false, false, context)).FirstOrDefault();
                string nodeManagementIface = node?.NetworkAdapters?.Where(adapter =>
                                                                                adapter.Role == DtoNetworkAdapterRoleType.Management &&
                                                                                adapter.Status == NetworkAdapterStatusDto.Up &&
                                                                                adapter.IPv4Properties != null)?.Select(t => t.IPv4Properties.IpAddress)?.FirstOrDefault();

                if (nodeManagementIface != null)
                {
                    Logger.Info($"Found available network interface '{nodeManagementIface}' with role 'Management' from node '{nodeId}'");
                }


                string pluginEndpoint = null;
                string pluginUrl = null;

                // With a management address the plugin is reached on that node through the
                // external route; without one, the configured PluginEndpoint and the internal
                // route are used.
                if (nodeManagementIface != null)
                {
                    pluginEndpoint = $"https://{nodeManagementIface}";
                    pluginUrl = EXTERNAL_API_PLUGIN_DATASTORE_FIND;
                }
                else
                {
                    pluginEndpoint = PluginConfig.PluginEndpoint;
                    pluginUrl = API_DATASTORES_FIND;
                }

                var datastore = await Task.Run(() =>
                {
                    return RestClient.POST<DatastoreModel>(pluginEndpoint,
                                                     pluginUrl,
                                                     new VirtualDeviceModel
                                                     {
                                                         DeviceSerial = virtualVolume.SerialId,
                                                         TargetIqn = virtualVolume.IscsiLun
                                                     },
                                                     new NameValueCollection {
                                                        { "vmware-api-gateway-url", session.endpoint },
                                                        { "vmware-api-session-id", session.sessionID }
                                                     }
                                                );
                });

                // A null datastore is only logged; the result is whatever the mapper produces from
                // it.
                if (datastore == null)
                    Logger.Info($"No datastore found associated with virtual volume [ID:'{volumeId}', NodeID:'{nodeId}']");

                datastoreResult = _mapper.Map<DtoDatastore>(datastore);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                Logger.Info($"Invalid response from vCenter plugin '{PluginConfig.PluginEndpoint}'. Error ('{e?.Message ?? "unknown"}')");
            }
            catch (Exception e)
            {
                Logger.Info($"Failed to find associated datastore '{PluginConfig.PluginEndpoint}'. Error ('{e.Message ?? "unknown"}') ");
            }

            return datastoreResult;
        }










        /// <summary>
        /// Runs DoValidateVmfsConditions for each listed node and requires all of them to report
        /// the same vCenter host. The first failing validation is returned as it is. Status values
        /// set here are 8 for no nodes, 22 when nodes point to different vCenters and 1 when
        /// validating a node throws. Success leaves Status unset and carries the accepted host.
        /// </summary>
        public async Task<DtoDatastoreCreateValidation> ValidateVmfsStorageCreationConditionsAsync(DtoValidateVMFSStorageNodeParams par,
                                                                                                ICommandContext context)
        {
            // A null or empty node list is rejected before any logging or network call.
            if (par.Nodes == null || !par.Nodes.Select(n => n.NodeId).Any())
            {
                return new DtoDatastoreCreateValidation
                {
                    Status = 8,
                    ErrorMessage = $"No storage node specified"
                };
            }

            DtoHostInfo prevVCenterHost = null;

            if (par.HaFailoverStrategy != null)
                Logger.Info($"Begin VMFS acceptance test for HA storage nodes '{string.Join(",", par.Nodes.Select(n => n.NodeId))}'");
            else
                Logger.Info($"Begin VMFS acceptance test for nodes '{string.Join(",", par.Nodes.Select(n => n.NodeId))}'");

            foreach (var node in par.Nodes)
            {
                // With an HA failover strategy only nodes of the storage HA type are validated;
                // others are skipped and contribute no host.
                if (par.HaFailoverStrategy != null)
                {
                    if (node.HaType != Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodeType.MiveRelStorage) {
                        Logger.Info($"Skipping VMFS acceptance test for non-storage HA node '{node.NodeId}'.");
                        continue;
                    }
                }

                try
                {
                    DtoDatastoreCreateValidation validation = await DoValidateVmfsConditions(node, par.HaFailoverStrategy, context);
                    if (validation.Status != 0)
                    {
                        Logger.Error($"VMFS acceptance test fails for storage node '{node.NodeId}'. " +
                            $"Error('{validation.ErrorMessage ?? "unknonw"}')");

                        return validation;
                    }

                    DtoHostInfo host = validation.Host;

                    if (prevVCenterHost == null)
                    {
                        prevVCenterHost = host;
                    }
                    else if (prevVCenterHost?.Ip != host?.Ip && prevVCenterHost?.Ip != host?.Fqdn && host?.altIp?.FirstOrDefault(ip => ip == prevVCenterHost?.Ip) == null)
                    {
                        Logger.Error($"Storage node '{node.NodeId}' has plugin installed on vCenter '{host?.Fqdn ?? host?.Ip}'. " +
                                        $"Preview nodes have plugin installed on vCenter '{prevVCenterHost?.Fqdn ?? prevVCenterHost?.Ip}'");

                        Logger.Error($"VMFS acceptance test fails for storage node '{node.NodeId}'");

                        return new DtoDatastoreCreateValidation
                        {
                            Status = 22,
                            ErrorMessage = $"Plugin installed on different vCenters"
                        };
                    }
                    else if ((prevVCenterHost.altIp?.Length ?? 0) == 0 && host?.altIp?.Length > 0)
                    {
                        prevVCenterHost = host;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"VMFS acceptance test fails for storage node '{node.NodeId}'. Error('{e.Message}')");

                    return new DtoDatastoreCreateValidation
                    {
                        Status = 1,
                        ErrorMessage = $"Failed to validate VMFS storage conditions for appliance '{node.NodeId}'. Error ('{e.Message}')"
                    };
                }
            }

            Logger.Info("VMFS acceptance test completed");

            return new DtoDatastoreCreateValidation
            {
                Host = prevVCenterHost
            };
        }

        /// <summary>
        /// Validates one node in a fixed order and stops at the first failure. The node must exist
        /// (8), plugin info must be obtained (5) and carry PluginInfo (7), and the plugin status
        /// must be START_OK (21 for unreachable or authentication failure, 6 otherwise). Candidate
        /// data adapters must survive filters for presence (10), being up (13), having IPv4 (12)
        /// and static addressing (11). Success returns the plugin's vCenter Ip, FQDN and alternate
        /// IPs as Host; any exception gives status 1.
        /// </summary>
        private async Task<DtoDatastoreCreateValidation> DoValidateVmfsConditions(DtoStorageNodeValidationInfo validationInfo,
                                                                                  Platform.Plugin.VSAManagement.DTO.Storage.DtoFailoverStrategyType? haFailoverStrategy,
                                                                                  ICommandContext context)
        {
            // validate plugin availability

            string nodeId = validationInfo.NodeId;

            Logger.Info($"Validate conditions required to create VMFS Datastore [NodeID:'{nodeId}']");

            DtoHostInfo vCenterHost = null;
            string applianceName = null;

            try
            {
                // fetching node details to identify whether it is current node or remote one.
                DtoStorageNode node = (await _storageNodesService.GetStorageNodes(nodeId, true, false, false, context))?.FirstOrDefault();
                if (node == null)
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 8,
                        ErrorMessage = $"Invalid storage node specified '{nodeId}'"
                    };
                applianceName = node.NodeName;

                Logger.Info($"Getting information about plugin from appliance '{applianceName}' " +
                           $"[ip:'{node.Ip}', id:'{nodeId}']");

                // A local node is queried through the configured endpoint, a remote one through
                // its Ip with one attempt. A local node whose plugin is disabled in configuration
                // is not polled, so it arrives here without PluginInfo and fails with status 7.
                DtoVCenterPluginIntegrationInfo info = node.IsLocal ?
                                                            await GetPluginInfoAsync(context) :
                                                            await TryGetExternalPluginInfoAsync(node.Ip, DEFAULT_INFO_ATTEMPT, context);

                if (info == null)
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 5,
                        ErrorMessage = $"Plugin is disabled on appliance '{applianceName}'"
                    };
                }

                if (info.PluginInfo == null)
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 7,
                        ErrorMessage = $"Plugin is not installed on appliance '{applianceName}'"
                    };
                }

                // Example: VCENTER_AUTH_FAILURE gives status 21 with the authentication message,
                // while any other status that is not START_OK gives 6 with the not-installed
                // message.
                if (info.PluginInfo.Status != DtoEVCenterPluginStatus.START_OK)
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = info.PluginInfo.Status switch
                        {
                            DtoEVCenterPluginStatus.VCENTER_HOST_UNREACHABLE => 21,
                            DtoEVCenterPluginStatus.VCENTER_AUTH_FAILURE => 21,
                            _ => 6
                        },
                        ErrorMessage = info.PluginInfo.Status switch
                        {
                            DtoEVCenterPluginStatus.VCENTER_HOST_UNREACHABLE =>
                                $"Plugin is installed on appliance '{applianceName}' but vCenter is not available",
                            DtoEVCenterPluginStatus.VCENTER_AUTH_FAILURE =>
                                $"Plugin is installed on appliance '{applianceName}' and vCenter is available but authentication failed",
                            _ =>
                                $"Plugin is not installed on appliance '{applianceName}'"
                        }
                    };
                }      

                Logger.Info($"Plugin is available on appliance '{node.NodeName}|{node.NodeName}'");

                // fetching network interfaces
                Logger.Info($"Validate network adapters on appliance '{nodeId}'");

                IEnumerable<DtoNetworkAdapter> ifaces = null;

                // With an HA strategy and channels, the candidates are non-Management adapters
                // whose Name appears as a channel's NetworkAdapterId. These are narrowed to
                // Heartbeat channels under the Heartbeat strategy and to Sync channels under any
                // other strategy. Without channels, even in HA mode, the node's ISCSI-role
                // adapters are used.
                if (haFailoverStrategy != null && validationInfo.HaCommunicationChannels != null)
                {
                    ifaces = node.NetworkAdapters?.Where(adapter =>
                                                                adapter.Role != DtoNetworkAdapterRoleType.Management);

                    Dictionary<string, Platform.Plugin.VSAManagement.DTO.Storage.DtoHaChannelType> adapterToChannelType = new Dictionary<string, Platform.Plugin.VSAManagement.DTO.Storage.DtoHaChannelType>();
                    foreach(var chan in validationInfo.HaCommunicationChannels)
                    {
                        // A duplicate NetworkAdapterId makes Dictionary.Add throw
                        // ArgumentException, which the outer catch reports as status 1.
                        adapterToChannelType.Add(chan.NetworkAdapterId, chan.Type);
                    }

                    ifaces = ifaces != null ? ifaces.Where(adapt => adapterToChannelType.ContainsKey(adapt.Name)) : null;

                    if (haFailoverStrategy == Platform.Plugin.VSAManagement.DTO.Storage.DtoFailoverStrategyType.Heartbeat)
                    {
                        // The indexer cannot miss a key because the previous Where kept only
                        // adapters whose Name is a key.
                        ifaces = ifaces != null ? ifaces.Where(adapt => adapterToChannelType[adapt.Name] == Platform.Plugin.VSAManagement.DTO.Storage.DtoHaChannelType.Heartbeat) : null;
                    } else
                    {
                        ifaces = ifaces != null ? ifaces.Where(adapt => adapterToChannelType[adapt.Name] == Platform.Plugin.VSAManagement.DTO.Storage.DtoHaChannelType.Sync) : null;
                    }
                }
                else
                {
                    ifaces = node?.NetworkAdapters?.Where(adapter =>
                                                                adapter.Role == DtoNetworkAdapterRoleType.ISCSI);
                }

                // The filters are deferred LINQ queries, so each Any re-runs the whole chain, and
                // the order of the checks decides which status is reported. Example: adapters that
                // are all up with IPv4 but DHCP-configured pass 10, 13 and 12 and fail with 11.
                if (ifaces == null || !ifaces.Any())
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 10,
                        ErrorMessage = $"No network adapters, valid for storage data exchange, found on appliance '{applianceName}'"
                    };
                }
                ifaces = ifaces.Where(adapt => adapt.Status == NetworkAdapterStatusDto.Up);
                if (ifaces == null || !ifaces.Any())
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 13,
                        ErrorMessage = $"No valid network adapters is on-line on appliance '{applianceName}'"
                    };
                }
                ifaces = ifaces.Where(inet => inet.IPv4Properties != null);
                if (ifaces == null || !ifaces.Any())
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 12,
                        ErrorMessage = $"No valid network adapters are correctly configured on appliance '{applianceName}'. No adapters have ipv4 configuration"
                    };
                }
                ifaces = ifaces.Where(inet => inet.IPv4Properties.IsDhcpEnabled != true);
                if (ifaces == null || !ifaces.Any())
                {
                    return new DtoDatastoreCreateValidation
                    {
                        Status = 11,
                        ErrorMessage = $"No valid network adapters are correctly configured on appliance '{applianceName}'. No adapters have static configuration"
                    };
                }


                Logger.Info($"Found #'{ifaces.Count()}' valid interfaces on appliance '{nodeId}' " +
                    $"[interfaces: {string.Join(',', ifaces.Select(t => t.IPv4Properties.IpAddress))}]");


                // Host is built from the plugin's own view of its vCenter, which is what
                // ValidateVmfsStorageCreationConditionsAsync compares across nodes; Status is left
                // unset on success.
                vCenterHost = new DtoHostInfo
                {
                    Ip = info.PluginInfo.VCenterIp,
                    Fqdn = info.PluginInfo.VCenterFQDN,
                    altIp = info.PluginInfo.VCenterAltIP
                };

                return new DtoDatastoreCreateValidation
                {
                    Host = vCenterHost
                };
            }
            catch (Exception e)
            {
                // Logged at Info level; the returned message falls back to the node id only in the
                // log, because applianceName is still null when the node lookup itself failed.
                Logger.Info("Failed to validate all conditions required to create VMFS datastore " +
                                $"'[Appliance:'{applianceName ?? nodeId}']'. Error ('{e?.Message ?? "unknown"}')");

                return new DtoDatastoreCreateValidation
                {
                    Status = 1,
                    ErrorMessage = $"Failed to validate all conditions required to create VMFS datastore [Appliance:'{applianceName}']'. Error ('{e?.Message ?? "unknown"}')"
                };
            }

        }


        /// <summary>
        /// Creates a VMFS datastore through the plugin. It checks the license flag, waits for the
        /// virtual disk task and polls each node until the named volume appears. It then builds one
        /// device entry per non-witness volume, posts the create request to the first collected
        /// management address and tracks the returned plugin task to its end. Progress is reported
        /// as 1, 2, 3, 4 and 99 along the way, and exceptions in the body end in the outer catch as
        /// a Failed result.
        /// </summary>
        public async Task<DtoOperationResult> CreateVmfsDatastoreAsync(string virtualDiskTaskId,
                                                                        DtoDatastoreCreateParams datastoreParams,
                                                                        ICommandContext context)
        {
            try
            {
                Logger.Info($"VMFS datastore task started");
                context.Report(string.Empty, 1);

                var license = await _storageManager.LocalStorageAppliance.GetLicenseAsync(context);
                // A missing license or flags object gets the same not-licensed message as a
                // license without the vCenter plugin flag.
                if (license?.Flags == null)
                {
                    Logger.Error("Failed to create datastore: Validate license failed - license/flags are null.");
                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, Localization.GetString(Localization.MsgID.WMFS_FUNCTIONALITY_IS_NOT_LICENSED)));
                }

                if (!license.Flags.VcenterPluginAllowed)
                {
                    Logger.Error("Failed to create datastore: Functionality is not licensed.");
                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, Localization.GetString(Localization.MsgID.WMFS_FUNCTIONALITY_IS_NOT_LICENSED)));
                }

                LanroLia.Common.Task.IAsyncTask<object> virtualDiskCreationTask = _taskManager.GetTask(virtualDiskTaskId);
                // An unknown task id is only warned about, and creation goes on to the volume
                // polling below.
                if (virtualDiskCreationTask != null)
                {                  
                    Logger.Info($"Waiting for the virtual disk creation task '{virtualDiskTaskId}' completed ...");

                    await Task.Run(() =>
                    {                      
                        return virtualDiskCreationTask.WaitForComplete();
                    });

                    // ISSUE: 105187/3.1.4 VSA / VMFS datastore is still created although corresponding virtual disk is failed [183237]
                    if (virtualDiskCreationTask.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
                    {
                        Logger.Error($"Failed to create datastore as the LUN was not created. Error ('{virtualDiskCreationTask.Result?.ErrorMessage}')");

                        return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, 
                            Localization.GetString(Localization.MsgID.WMFS_TARGET_VVOL_NOT_CREATED)));
                    }
                }
                else
                {
                    Logger.Warn($"No the virtual disk creation task found with id '{virtualDiskTaskId}'");
                }

                Logger.Info($"Lookup virtual volume '{datastoreParams.Name}' from configured nodes " +
                            $"[{string.Join(',', datastoreParams.Nodes.AsEnumerable().Select(t => $"id:'{t.NodeId}', volume:'{t.VolumeId}'"))}]");

                context.Report(string.Empty, 2);
                ConcurrentBag<StorageVirtualVolume> volumeInstances = new ConcurrentBag<StorageVirtualVolume>();
                // Each node is polled concurrently: wait 10 s, then look for a volume whose
                // VolumeName equals the datastore name, at most 15 times, so a node gets about 150
                // s before it is left out. Even a volume that already exists costs one 10 s wait.
                // The ConcurrentBag takes adds from several bodies at once; a node that never
                // shows the volume contributes nothing.
                await Parallel.ForEachAsync(datastoreParams.Nodes, async (nodeParam, cancellationToken) =>
                {
                    int spinDataRequest = 15;
                    StorageVirtualVolume volumeInstance;

                    do  // spin until entity has been updated
                    {
                        await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);
                        if (cancellationToken.IsCancellationRequested)
                            break;
                        var volumes = await _virtualVolumesService.GetVirtualVolumesAsync(nodeParam.NodeId, false, context);
                        volumeInstance = volumes.Where(vlm => vlm.VolumeName == datastoreParams.Name).FirstOrDefault();
                        if (volumeInstance != null)
                        {
                            volumeInstances.Add(volumeInstance);
                            break;
                        }
                    } while (--spinDataRequest > 0);
                });


                // No volume on any node fails the operation, while a partial set only logs a
                // warning and continues with the nodes that have the volume.
                if (volumeInstances == null || volumeInstances.IsEmpty)
                {
                    Logger.Error($"Failed to create datastore as the target virtual volume was not found [VolumeName:'{datastoreParams.Name}'].");

                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG,
                        Localization.GetString(Localization.MsgID.WMFS_DCF_TARGET_VVOL_NOT_FOUND, datastoreParams.Name)));
                }

                if (volumeInstances.Count() != datastoreParams.Nodes.Length)
                {
                    Logger.Warn($"Configured '{datastoreParams.Nodes.Length}' nodes but volume found on #'{volumeInstances.Count()}' nodes only");
                }
                else
                {
                    Logger.Info($"Found #'{volumeInstances.Count()}' volume(s)");
                }

                VCenterPluginRemoteTaskModel createDSTask = null;
                // Starts as the configured endpoint but is reassigned to a node management address
                // before the request; the same value is later used to track the remote task.
                string pluginEndpoint = PluginConfig.PluginEndpoint;

                try
                {

                    // Management addresses of all processed nodes, in whatever order the bag
                    // yields volumes; only the first one is used as the request host.
                    List<string> nodesManagement = new List<string>();

                    // Validate Device Path (DATA) created using provided parameters
                    List<VirtualDeviceModel> dsDevices = new List<VirtualDeviceModel>(2);

                    context.Report(string.Empty, 3);

                    Logger.Info($"Build DATA path for volume '{datastoreParams.Name}'.");

                    foreach (var volume in volumeInstances)
                    {
                        // Witness volumes are skipped and contribute neither a device nor a
                        // management address.
                        if (volume.HaNodeType == MiverelHaNodeType.Witness)
                        {
                            Logger.Info($"Volume instance '{volume.IscsiLun}' has been ignored because its from 'witness'");
                            continue;
                        }

                        var nodesResult = await _storageNodesService.GetStorageNodes(volume.NodeId, true, false, false, context);
                        var node = nodesResult?.FirstOrDefault();

                        if (node == null)
                        {
                            Logger.Error($"Found no node with ID '{volume.NodeId}' for volume instance '{volume.IscsiLun}'");
                            continue;
                        }

                        // Every up IPv4 address of the node, used below to accept only volume
                        // interfaces whose address is live on this node.
                        IEnumerable<string> anyInterface = node.NetworkAdapters?.Where(adapter => adapter.Status == NetworkAdapterStatusDto.Up && adapter.IPv4Properties != null)?.Select(adapter => adapter.IPv4Properties.IpAddress) ?? Array.Empty<string>();
                        Logger.Info($"Lookup available network interfaces with role 'Management' from node '{volume.NodeId} | {volume.NodeName}'");

                        // Every up Management IPv4 address of the node; these are added to
                        // nodesManagement and excluded from the data paths.
                        IEnumerable<string> mnInterface = node.NetworkAdapters?.Where(adapter => adapter.Role == DtoNetworkAdapterRoleType.Management && adapter.Status == NetworkAdapterStatusDto.Up && adapter.IPv4Properties != null).Select(adapter => adapter.IPv4Properties.IpAddress) ?? Array.Empty<string>();
                        if (mnInterface != null && mnInterface.Count() >= 0)
                        {
                            Logger.Info($"Found #'{mnInterface.Count()}' available network interface(s) with role 'Management' from node '{volume.NodeId}' " +
                                $"[{string.Join(',', mnInterface)}]");

                            nodesManagement.AddRange(mnInterface);
                        }
                        else
                        {
                            throw new VCenterPluginException(Localization.GetString(Localization.MsgID.WMFS_NO_MAN_INTERFACE_P1_S, volume.NodeId));
                        }

                        IEnumerable<string> anInterface;
                        if (volume.FailoverType == MiverelFailoverType.Heartbeat)
                        {
                            Logger.Info($"Lookup available network interfaces with role 'SYNC | ISCSI' from node '{volume.NodeId} | {volume.NodeName}'");

                            anInterface = volume.Interfaces?.Where(i => (i.Type == SyncInterfaceType.ISCSI || i.Type == SyncInterfaceType.FullSync) && anyInterface.Contains(i.Ip) && !mnInterface.Contains(i.Ip))?.Select(i => i.Ip);
                        }
                        else
                        {
                            Logger.Info($"Lookup available network interfaces with role 'HEARTBEAT | ISCSI' from node '{volume.NodeId} | {volume.NodeName}'");

                            anInterface = volume.Interfaces?.Where(i => (i.Type == SyncInterfaceType.ISCSI || i.Type == SyncInterfaceType.Heartbeat) && anyInterface.Contains(i.Ip) && !mnInterface.Contains(i.Ip))?.Select(i => i.Ip);
                        }
                        // If the volume lists no usable interfaces, the node's up, static
                        // ISCSI-role adapters are used instead.
                        if (anInterface == null || !anInterface.Any())
                        {
                            Logger.Info($"Alternative lookup of default network interfaces with role 'ISCSI' from node '{volume.NodeId} | {volume.NodeName}'");

                            anInterface = node.NetworkAdapters?.Where(adapter => adapter.Role == DtoNetworkAdapterRoleType.ISCSI && adapter.Status == NetworkAdapterStatusDto.Up && adapter.IPv4Properties != null && adapter.IPv4Properties.IsDhcpEnabled == false)?.Select(t => t.IPv4Properties.IpAddress);
                        }

                        // A volume without any data address aborts the whole creation through
                        // VCenterPluginException, and the catch below passes its localized message
                        // to the caller.
                        if (anInterface != null && anInterface.Count() > 0)
                        {
                            Logger.Info($"Found #'{anInterface.Count()}' available network interface(s) from node '{volume.NodeId}' " +
                                $"[{string.Join(',', anInterface)}]");

                            dsDevices.Add(new VirtualDeviceModel
                            {
                                TargetIqn = volume.IscsiLun,
                                DeviceSerial = volume.SerialId,
                                IscsiAddress = anInterface?.ToArray()
                            });
                        }
                        else
                        {
                            throw new VCenterPluginException(Localization.GetString(Localization.MsgID.WMFS_NO_ISCSI_INTERFACE_P1_S, volume.NodeId));
                        }
                    }

                    // The config that follows maps FStype V5 to VMFS5 and any other value to
                    // VMFS6, and asks the plugin to generate a unique name.
                    Logger.Info($"Build DATA path completed. Total number of path '{dsDevices?.Count}'");

                    // Build DS_CONFIG for vCenter plugin
                    var dsCreateConfig = new VmfsDatastoreCreateConfig
                    {
                        VolumeName = datastoreParams.Name,
                        Version = datastoreParams.FStype == DtoEVmfsType.V5 ? EVmfsType.VMFS5 : EVmfsType.VMFS6,
                        Devices = dsDevices?.ToArray(),
                        IsMPIO = datastoreParams.IsMPIO,
                        GenerateUniqueName = true
                    };

                    // Creation goes to the first collected management address rather than to
                    // PluginEndpoint, and that address is also where the task is tracked
                    // afterwards.
                    pluginEndpoint = $"https://{nodesManagement.FirstOrDefault()}";

                    //headerParams 
                    var headerParams = new NameValueCollection
                    { 
                        { "vmware-api-gateway-url", datastoreParams.PluginSession?.endpoint },
                        { "vmware-api-session-id", datastoreParams.PluginSession?.sessionID }
                    };

                    context.Report(string.Empty, 4);


                    Logger.Info($" ==> Send to '{pluginEndpoint}' req: ++{EXTERNAL_API_PLUGIN_CREATE_VMFS}" +
                                $"{Environment.NewLine}" +
                                $"content: {JsonConvert.SerializeObject(dsCreateConfig, Formatting.Indented)}{Environment.NewLine}" +
                                $"header_params:{JsonConvert.SerializeObject(headerParams)}");
                    // Send request to create datastore
                    // ISSUE: 141786 & Endpoint selection for datastore creation [141868]
                    //  * OLD: Pass vCenter address(Host) to URL
                    //  * NEW: Pass node management address(Host) to URL
                    //
                    createDSTask = await Task.Run(() =>
                    {
                        return RestClient.POST<VCenterPluginRemoteTaskModel>(pluginEndpoint, EXTERNAL_API_PLUGIN_CREATE_VMFS, dsCreateConfig, headerParams);

                    });

                    Logger.Info($" <== Response: task_id ='{createDSTask?.Id}', name='{createDSTask?.Name}', state='{createDSTask?.State}'");
                }
                catch (VCenterPluginException e)
                {
                    // VCenterPluginException carries a user-facing localized message that is
                    // passed on; other exceptions get only the generic failure text.
                    Logger.Error($"VMFS datastore creation failed. Error ('{e.Message}')");
                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, e.Message));
                }
                catch (Exception e)
                {
                    Logger.Error($"VMFS datastore creation failed. Error ('{e.Message}')");
                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED));
                }

                // A null response without an exception still fails the operation, because there is
                // no task id to track.
                if (createDSTask == null)
                {
                    string createTaskError = "Failed to initiate datastore creation task for vCenter plugin";

                    Logger.Error($"VMFS datastore creation failed. {createTaskError}");

                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, createTaskError));
                }

                // Get result
                var taskResult = await Task.Run(() =>
                {
                    // TrackTaskFinished blocks until the plugin task ends, so it runs on a pool
                    // thread and is handed the command context.
                    return new VCenterPluginRemoteTask(createDSTask.Id, pluginEndpoint).TrackTaskFinished(context);
                });

                if (taskResult == null)
                {
                    Logger.Error($"VMFS datastore creation failed. Error('Unexpected result from the datastore creation task')");

                    return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED));
                }

                if (taskResult.Status == TaskResulStatustEnum.ErrorEnum)
                {
                    // An error result uses the plugin's message when one is present, otherwise the
                    // generic failure text.
                    string msg = !string.IsNullOrEmpty(taskResult.ErrorMessage)
                        ? Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, taskResult.ErrorMessage)
                        : Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED);
                    Logger.Error(msg);

                    return DtoOperationResult.Failed(msg);
                }

                Logger.Info($"VMFS datastore creation task has been successfully completed. Result value ('{taskResult.Value?.ToString() ?? "empty"}')");

                context.Report(string.Empty, 99);

                // The plugin task's Value becomes the operation's result value.
                return DtoOperationResult.Complete(taskResult.Value);
            }
            catch(Exception e)
            {
                // Reached by anything not handled above, including failures in the license lookup,
                // the volume polling or the task tracking; the stack trace is logged as well.
                Logger.Error($"VMFS datastore creation failed. Error ('{e.Message}')");
                Logger.Error($"{e.StackTrace}");

                return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED));
            }
        }


        /// <summary>
        /// Asks the configured plugin to rescan storage on all host bus adapters, using the
        /// caller's plugin session headers, then tracks the returned task on the same endpoint. A
        /// failed start returns the not-started rescan message with the exception text. A missing
        /// or error task result returns the general rescan failure message.
        /// </summary>
        public async Task<DtoOperationResult> RescanDatastoreAsync(DtoPluginUISession pluginSession,
                                                                   DtoPluginTaskContext pluginContext,
                                                                   ICommandContext context)
        {

            VCenterPluginRemoteTaskModel rescanDSTask = null;

            try
            {
                var dsRescanConfig = new DatastoreRescanConfigModel { 
                    RescanType = EDatastoreRescanType.AllHBA//each host rescan will be requested
                };

                // Request datastore rescan
                rescanDSTask = await Task.Run(() =>
                {
                    return RestClient.POST<VCenterPluginRemoteTaskModel>(PluginConfig.PluginEndpoint,
                        API_DATASTORES_RESCAN, dsRescanConfig,
                        new NameValueCollection {
                            { "vmware-api-gateway-url", pluginSession.endpoint },
                            { "vmware-api-session-id", pluginSession.sessionID }
                        });

                });
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to start rescanning datastore. Error ('{e.Message}')");

                return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED, e.Message));
            }

            // Get result
            var taskResult = await Task.Run(() =>
            {
                return new VCenterPluginRemoteTask(rescanDSTask.Id, PluginConfig.PluginEndpoint).TrackTaskFinished(context);
            });

            if (taskResult == null)
            {
                string rescanDSErrorMsg = $"Failed get datastore rescan task result";

                Logger.Error($"Failed to rescan datastore. Error ('{rescanDSErrorMsg}')");

                return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_RESCAN_FAILED_GENERAL, rescanDSErrorMsg));
            }

            if (taskResult.Status == TaskResulStatustEnum.ErrorEnum)
            {
                Logger.Error($"Failed to rescan datastore. Error ('{taskResult.ErrorMessage}')");

                return DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_RESCAN_FAILED_GENERAL, taskResult.ErrorMessage));
            }

            return DtoOperationResult.Complete(taskResult.Value);
        }

        /// <summary>
        /// Maps plugin HTTP statuses to fixed English texts for the default-user calls; any other
        /// code, such as NotFound, yields an empty string.
        /// </summary>
        private string GetErrorMessageFromStatusCode(HttpStatusCode statusCode)
        {
            return statusCode switch
            {
                HttpStatusCode.BadRequest => "Provided incorrect/incomplete data for new user",
                HttpStatusCode.Unauthorized => "Provided credentials is not valid for current vCenter",
                HttpStatusCode.Forbidden => "Provided user doesn't has sufficient rights to work with plugin",
                HttpStatusCode.ServiceUnavailable => "Plugin is not enabled/installed on any vCenter  ",
                HttpStatusCode.InternalServerError => "Internal Server Error. The request has been received but could not be completed because of an internal error",
                _ => string.Empty
            };
        }

        #region  static members

        /// <summary>
        /// Shared by GetPluginInfoAsync and DoValidateVmfsConditions. The polling methods copy its
        /// fields into locals before counting down, so a call does not change the shared instance.
        /// </summary>
        static DtoAttemptParams DEFAULT_INFO_ATTEMPT = new DtoAttemptParams { attemptNumber = 1, pauseSecBetweenAttempt = 5 };

        #endregion
    }

}
