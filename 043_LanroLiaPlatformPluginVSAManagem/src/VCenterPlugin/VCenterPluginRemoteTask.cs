/*
 * Polls a vCenter plugin's REST task endpoint until the remote task reports completion, blocking
 * the calling thread, and returns the task's result. Failed requests pause 10 seconds each and
 * count against a budget of ten; other answers report progress and pause 5 seconds.
 */
using System;
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;

using VCenterPluginTaskResult = LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware.TaskResultModel;


namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    internal class VCenterPluginRemoteTask
    {
        public readonly string TaskId;
        private static NLog.ILogger Logger = NLog.LogManager.GetLogger("vCenter.Plugin.RemoteTask");

        private readonly string PluginEndpoint;

        public VCenterPluginRemoteTask(string remoteTaskId, string pluginEndpoint)
        {
            TaskId = remoteTaskId;
            PluginEndpoint = pluginEndpoint;
        }

        public VCenterPluginTaskResult TrackTaskFinished(ICommandContext progressWatcher = null)
        {
            VCenterPluginTaskResult taskResult = null;
            VCenterPluginRemoteTaskModel taskStatus = null;
            bool isTaskFinished;
            int pluginTaskPollingAttempts = 10;

            string taskStatusPath;
            // Loopback endpoints use the bare /api/v1 path and all others the /vcenter/plugin
            // prefix; a relative or malformed endpoint makes the Uri constructor throw.
            if (new Uri(PluginEndpoint).IsLoopback)
            {
                taskStatusPath = $"/api/v1/tasks/{TaskId}";
            }
            else
            {
                taskStatusPath = $"/vcenter/plugin/api/v1/tasks/{TaskId}";
            }

            Logger.Info($"Initiate to track the remote task '{TaskId}' completion from plugin endpoint '{PluginEndpoint}{taskStatusPath}'");

            // Track the task completion
            do
            {
                isTaskFinished = false;

                // Request the status of the remote plugin task
                try
                {
                    taskStatus = LanroLia.Utils.Communication.RestClient.Get<VCenterPluginRemoteTaskModel>(PluginEndpoint, taskStatusPath);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed getting status of remote task [taskId:'{TaskId}']. " +
                                 $"Error ('{ex.Message}')");
                }

                // Process the request results
                if (taskStatus == null)
                {
                    // Failures are counted over the whole call, not consecutively: the tenth
                    // failed request returns null after nine 10-second pauses, about 90 seconds of
                    // waiting in total.
                    pluginTaskPollingAttempts--;
                    if (pluginTaskPollingAttempts <= 0)
                    {
                        Logger.Error($"Failed request status of remote task '{TaskId}' from plugin instance '{PluginEndpoint}'. " +
                                     $"Error ('No valid response')");
                        return null;
                    }

                    Thread.Sleep(TimeSpan.FromSeconds(10));

                    continue;
                }

                // Only CompleteEnum ends the loop; while the plugin keeps answering with any other
                // state, polling continues with no attempt limit.
                isTaskFinished = (taskStatus.State == VCenterPluginRemoteTaskModel.StateEnum.CompleteEnum);
                if (isTaskFinished)
                {
                    taskResult = taskStatus.Result;
                }
                else
                {
                    int percentComplete = taskStatus.Progress?.PercentComplete ?? 10;
                    // Progress is reported only from 10 percent up. Example: 5 percent sends
                    // nothing, while 40 percent reports the current operation with 40.
                    if (taskStatus.Progress?.PercentComplete >= 10 && progressWatcher != null)
                    {
                        progressWatcher.Report(taskStatus.Progress?.CurrentOperation ?? "", percentComplete);
                    }

                    // Wait for the next polling and then request the task status again...
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                }

                // Cleared so that a later request that throws leaves null here and counts as a
                // failure, instead of the previous response being processed again.
                taskStatus = null;

            } while (!isTaskFinished);

            // A completed task without a result also yields null, just like a polling failure.
            return taskResult;
        }
    }
}
