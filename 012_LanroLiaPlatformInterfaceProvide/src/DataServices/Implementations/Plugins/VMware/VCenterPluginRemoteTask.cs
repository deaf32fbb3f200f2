/*
 * Polls a plugin endpoint for the state of one remote task until the task reports completion, then
 * returns the task's result. An instance holds the remote task id and the plugin base address.
 * TrackTaskFinished blocks the calling thread while it polls. It sleeps 5 seconds between polls of
 * an unfinished task and 10 seconds after a failed poll, and forwards progress to an optional
 * watcher.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.Task;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using LanroLia.Utils.Communication;
using System;
using System.Threading;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    internal class VCenterPluginRemoteTask
    {
        public readonly string TaskId;
        /// <summary>
        /// Base address handed to RestClient.Get, with the task path below as the relative
        /// endpoint.
        /// </summary>
        private readonly string PluginEndpoint;

        private static ILogger Logger = LogManager.GetLogger("vCenter.Plugin.RemoteTask");

        public VCenterPluginRemoteTask(string remoteTaskId, string pluginEndpoint)
        {
            TaskId = remoteTaskId;
            PluginEndpoint = pluginEndpoint;
        }

        public TaskResultModel TrackTaskFinished(IProgress<ITaskProgress> progressWatcher = null)
        {
            TaskResultModel remoteTaskResult = null;
            VCenterPluginRemoteTaskModel remoteTaskModel = null;
            var isFinished = false;
            // Counts failed polls over the whole run and is never restored after a good response,
            // so ten failures in total, not ten in a row, end tracking with null.
            var timoutRetries = 10;

            var uriEndpoint = !new Uri(PluginEndpoint).IsLoopback
                ? "/vcenter/plugin/api/v1/tasks/" + TaskId
                : "/api/v1/tasks/" + TaskId;

            Logger.Info($"Initiate to track the remote task '{TaskId}' completion from plugin endpoint '{PluginEndpoint + uriEndpoint}'");

            do
            {
                isFinished = false;

                try
                {
                    // Exceptions are logged and swallowed, so the model stays null and counts as a
                    // failed poll below.
                    remoteTaskModel = RestClient.Get<VCenterPluginRemoteTaskModel>(PluginEndpoint, uriEndpoint);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed getting status of remote task [taskId:'{TaskId}']. " + $"Error ('{ex.Message}')");
                    // ignore exceptions
                }

                if (remoteTaskModel == null)
                {
                    timoutRetries--;
                    if (timoutRetries <= 0)
                    {
                        Logger.Error($"Failed request status of remote task '{TaskId}' from plugin instance '{PluginEndpoint}'. " + $"Error ('No valid response')");
                        return null; // Fatal error has occured
                    }
                    // try again (in case of flaky network)
                    Thread.Sleep(TimeSpan.FromSeconds(10));
                    // In a do-while, continue jumps to the loop condition; isFinished is still
                    // false, so polling repeats.
                    continue;
                }

                isFinished = remoteTaskModel.State == VCenterPluginRemoteTaskModel.StateEnum.CompleteEnum;
                if (isFinished == false)
                {
                    // Progress is reported only from 10 percent upward, and a missing Progress or
                    // PercentComplete makes the lifted comparison false. For 42 percent, a
                    // CommandProgress of 42 is sent with the current operation text, or an empty
                    // string.
                    var remoteTaskPercentComplete = remoteTaskModel.Progress?.PercentComplete ?? 10;

                    // If there is at least 10% progress. Report progress to watcher.
                    if (remoteTaskModel.Progress?.PercentComplete >= 10)
                    {
                        if (progressWatcher != null)
                        {
                            progressWatcher.Report(new CommandProgress((uint)remoteTaskPercentComplete, remoteTaskModel.Progress?.CurrentOperation ?? ""));
                        }
                    }

                    Thread.Sleep(TimeSpan.FromSeconds(5));
                }
                else
                {
                    remoteTaskResult = remoteTaskModel.Result;
                }

                // Cleared so that a failed request in the next round leaves null instead of this
                // round's model.
                remoteTaskModel = null;
            } while (isFinished == false);

            return remoteTaskResult;
        }
    }
}
