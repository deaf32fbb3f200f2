/*
 * Carries one username for a zero-day wizard reset request.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{

    public class DtoZeroDayWizardResetParams
    {

		public string Username { get; set; }

    }
}
