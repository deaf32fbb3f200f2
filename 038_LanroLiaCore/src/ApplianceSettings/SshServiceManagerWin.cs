/*
 * Windows placeholder for SSH service control: reading and setting the state both throw
 * NotImplementedException, so callers on Windows must not invoke them.
 */
using System;

namespace LanroLia.Core.ApplianceSettings
{
    internal class SshServiceManagerWin: ISshServiceManager
    {
        #region ISshServiceManager Realization

        public bool GetState()
        {
            throw new NotImplementedException();
        }

        public void SetState(bool enable)
        {
            throw new NotImplementedException();
        }

        #endregion ------------------- END OF SECTION -------- ISshServiceManager Realization --------
    }

}
