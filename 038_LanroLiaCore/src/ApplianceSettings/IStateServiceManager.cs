/*
 * Contract with a single operation that restarts the running service.
 */
namespace LanroLia.Core.ApplianceSettings
{
    internal interface IStateServiceManager
    {
        void RestartService();        
    }

}
