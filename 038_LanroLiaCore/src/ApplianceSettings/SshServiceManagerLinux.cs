/*
 * Linux SSH service control that passes both reading and setting the enabled state straight to
 * OsServices and keeps no state of its own.
 */
using LanroLia.Utils.Linux;

namespace LanroLia.Core.ApplianceSettings
{
    internal class SshServiceManagerLinux: ISshServiceManager
    {
        #region ISshServiceManager Realization

        public  bool                            GetState() 
        {
            return OsServices.GetSshServiceState();
        }
        public  void                            SetState(bool enable) 
        {
            OsServices.SetSshServiceState(enable);
        }

        #endregion ------------------- END OF SECTION -------- ISshServiceManager Realization --------
    }

}
