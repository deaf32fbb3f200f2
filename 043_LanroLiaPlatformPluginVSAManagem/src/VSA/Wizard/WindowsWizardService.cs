/*
 * Implements the zero-day wizard calls with no asynchronous work: reset does nothing, and running
 * only passes false to the base status setter.
 */
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.DataProviders;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Wizard
{
    internal class WindowsWizardService : WizardService
    {
        public WindowsWizardService(IVSAFrontController frontController, IZeroDayWizardSettingsProvider wizardSettingsProvider) : base(frontController, wizardSettingsProvider)
        {
        }

        /// <summary>
        /// Does nothing and returns a completed task, so awaiting callers continue at once.
        /// </summary>
        public override Task ResetZeroDayWizardAsync(ICommandExecutionContext context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ignores both arguments, and the status change happens synchronously before returning.
        /// </summary>
        public override Task RunZeroDayWizardAsync(DtoZeroDayWizardParams wizardParams, ICommandExecutionContext context)
        {
            SetZeroDayWizardStatus(false);
            return Task.CompletedTask;
        }
    }
}
