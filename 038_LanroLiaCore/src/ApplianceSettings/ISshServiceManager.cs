/*
 * Contract for reading and switching whether the SSH service is enabled.
 */
namespace LanroLia.Core.ApplianceSettings
{
    internal interface ISshServiceManager
    {
        bool GetState();
        void SetState(bool enable);
    }

}
