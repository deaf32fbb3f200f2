/*
 * Restarts on Windows by launching a new dotnet process with the entry assembly's path as its
 * argument. It only starts the new process; the current one is not stopped here.
 */
using System.Reflection;
using System.Diagnostics;

namespace LanroLia.Core.ApplianceSettings
{
    internal class StateServiceManagerWin: IStateServiceManager
    {
        #region IStateServiceManager Realization

        public  void  RestartService()
        {
            string assemblyPath = Assembly.GetEntryAssembly().Location;
		    // The path is wrapped in quotes so a path containing spaces reaches dotnet as a single
		    // argument.
		    ProcessStartInfo startInfo = new ProcessStartInfo() { FileName = "dotnet", Arguments = string.Format("\"{0}\"", assemblyPath), UseShellExecute = false, CreateNoWindow = false };
		    Process proc = new Process() { StartInfo = startInfo};
            proc.Start();
        }
        #endregion ------------------- END OF SECTION -------- IStateServiceManager Realization --------
    }

}
