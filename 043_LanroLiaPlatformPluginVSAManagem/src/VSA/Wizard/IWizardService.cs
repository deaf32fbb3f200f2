/*
 * Platform service that runs the zero-day wizard from DtoZeroDayWizardParams or resets it, both
 * asynchronously within an ICommandExecutionContext.
 */
using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Wizard
{
    public interface IWizardService : IPlatformService
    {
        Task ResetZeroDayWizardAsync(ICommandExecutionContext context);
        Task RunZeroDayWizardAsync(DtoZeroDayWizardParams wizardParams, ICommandExecutionContext context);
    }
}
