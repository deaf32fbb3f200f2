using System.Runtime.Serialization;

using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest.Model;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

/// <summary>
/// Root of the REST service; its Id is fixed to the API path prefix.
/// </summary>
[DataContract]
public class ServiceRoot : ModelServiceRoot
{
    /// <summary>
    /// It is a mandatory part of the service <c>Id</c> property.
    /// </summary>
    public const string ODataIdRoot = "api/v1";

    /// <summary>
    /// Service root id
    /// </summary>
    public const string ServiceRootId = ODataIdRoot;

    /// <inheritdoc cref="ModelObject.Id" />
    public override string Id => ServiceRootId;

    public ServiceRoot(string rootName = null)
    {
        Name = rootName;

        // Protocol version is fixed here regardless of the root name.
        ProtocolVersion = "1.0.0";
    }
}
