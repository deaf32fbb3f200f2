/*
 * Declares an environment info service and a provider that returns environment info and also
 * exposes such a service through its Environment property.
 */
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment
{
    public interface IEnvironmentInfoService
    {
        /// <summary>
        /// The flag passes whether the request used HTTPS.
        /// </summary>
        EnvironmentInfo GetEnvironmentInfo(bool isHttps);
        string GetNodeId();
    }

    public interface IEnvironmentInfoServiceProvider
    {
        EnvironmentInfo GetEnvironmentInfo(bool isHttps);

        IEnvironmentInfoService Environment { get; }
    }
}
