/*
 * Connects the web-service license models to the license manager plugin by sending named commands
 * through the platform's plugin service. OnPlatformChanged looks up the plugin service and the
 * plugin's uid by name, and every operation reuses those two fields, so it must run before any
 * call. Each operation builds serial command parameters, executes a command named after itself,
 * and maps the returned DTO back to a web model with the shared mapper on
 * LicenseManagerRestProvider.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Services;
using LanroLia.Platform.Plugin.LicenseManager.DTO;
using LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models;


namespace LanroLia.Platform.InterfaceProvider.LicenseManager.Adapters;

internal class LicenseManagerAdapter : AdapterBase, ILicenseManagerAdapter
{
    private const string LicenseManagerPluginName = "LicenseManagerPlugin";

    private ComponentUid _pluginUid;

    private IPluginsService _pluginService;

    private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    protected override void OnPlatformChanged()
    {
        // When Platform or the service is missing, both fields become null, and later operations
        // get a null response instead of throwing.
        _pluginService = Platform?.Services.GetService<IPluginsService>();
        _pluginUid = _pluginService?.LookupPlugin(LicenseManagerPluginName);
    }

    public ActivateLicenseOperationResultModel ActivateLicense(LicenseApplyModel fileUploadModel)
    {
        // The incoming model is converted to the plugin's DtoLicenseApply before it becomes the
        // command argument.
        CommandParameters parameters = CommandParameters.Create(CommandExecutionType.Serial, null,
            LicenseManagerRestProvider._componentsModelMapper.Map<DtoLicenseApply>(fileUploadModel));

        CommandResponse commandResponse = _pluginService?.ExecuteCommand(_pluginUid, "ActivateLicense", parameters);

        // The result value is cast with as, so a value of any other type reaches the mapper as
        // null.
        return LicenseManagerRestProvider._componentsModelMapper.Map<ActivateLicenseOperationResultModel>(
            commandResponse?.GetResult<LanroLia.Common.DTO.DtoOperationResult>()?.Value as
                DtoActivateLicenseOperationResult);
    }

    public RemoveLicenseOperationResultModel DeleteLicense()
    {
        CommandParameters parameters = CommandParameters.Create(CommandExecutionType.Serial, null);

        CommandResponse commandResponse = _pluginService?.ExecuteCommand(_pluginUid, "DeleteLicense", parameters);

        return LicenseManagerRestProvider._componentsModelMapper.Map<RemoveLicenseOperationResultModel>(
            commandResponse?.GetResult<LanroLia.Common.DTO.DtoOperationResult>()?.Value as
                DtoRemoveLicenseOperationResult);
    }

    public LicenseInfoModel GetLicenseInfo()
    {
        CommandParameters parameters = CommandParameters.Create(CommandExecutionType.Serial, null);

        CommandResponse commandResponse = _pluginService?.ExecuteCommand(_pluginUid, "GetLicenseInfo", parameters);

        DtoLicenseInfo result = CommandHelper.GetOperationResultValue<DtoLicenseInfo>(commandResponse);
        return LicenseManagerRestProvider._componentsModelMapper.Map<LicenseInfoModel>(
            CommandHelper.GetOperationResultValue<DtoLicenseInfo>(commandResponse));
    }
}
