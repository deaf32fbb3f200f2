using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using LanroLia.Common.Security;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DataProviders;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.EventsBus.EventAdapters;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.RemoteClients;
using RemoteNodeClient;
using RestAppliance = RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

namespace LanroLia.Storage.Management.Storage.Remote
{
    /// <summary>
    /// The partner nodes of this node's cluster, kept as one record list in the persistent storage. A node is joined
    /// with the name and password of one of its users: this node logs in to it and sends it this node's id, address
    /// and the certificate this node signs its calls to it with; the partner answers with its own certificate. Each
    /// node puts the other's certificate into the folder of trusted certificates and knows the other from then on.
    /// </summary>
    internal class PartnerNodes
    {
        private readonly StorageNodesProviderJson _records;
        private readonly IApplianceChangedEventMessenger _applianceChanged;
        private readonly string _localNodeId;
        private readonly string _certificatesFolder;
        private IPartnerClientsCache _clients;
        private IPartnerServiceUserProvider _serviceUser;
        private ISecurityProvider _securityProvider;
        private string _localAddress;

        public PartnerNodes(IPersistStorage persistStorage, string localNodeId, string certificatesFolder, IApplianceChangedEventMessenger applianceChanged)
        {
            _records = new StorageNodesProviderJson(persistStorage);
            _localNodeId = localNodeId;
            _certificatesFolder = certificatesFolder;
            _applianceChanged = applianceChanged;
        }

        /// <summary>
        /// The appliances of the storage manager, where the partners are added and removed.
        /// </summary>
        internal ConcurrentDictionary<string, IStorageAppliance> Appliances { get; set; }

        /// <summary>
        /// Partner nodes are reached with the partner clients of the VSA plugin; the kept partners come back then.
        /// </summary>
        public void Attach(IPartnerClientsCache clients, IPartnerServiceUserProvider serviceUser, ISecurityProvider securityProvider, string localAddress)
        {
            _clients = clients;
            _serviceUser = serviceUser;
            _securityProvider = securityProvider;
            _localAddress = localAddress;
            foreach (var record in _records.GetObject() ?? new List<DtoCommonStorageNode>())
                Appliances[record.Id] = CreateAppliance(record.Id, record.Ip);
        }

        /// <summary>
        /// Joins the node the credentials name (and, when asked, the partners it already has); the addresses joined.
        /// </summary>
        public async Task<List<string>> JoinAsync(DtoApplianceCredentials credentials)
        {
            if (_clients == null)
                throw new InvalidOperationException("Partner nodes are not reachable from this node.");
            var client = await PartnerNodeClient.LoginAsync(credentials.Ip, credentials.Username, credentials.Password, PartnerConnectionConfigProvider.Current);
            var nodes = (await client.GetStorageNodesAsync(null)).ToList();
            var partner = nodes.First(n => n.IsLocal);
            if (partner.Id == _localNodeId || Appliances.ContainsKey(partner.Id))
                throw new InvalidOperationException($"The node '{partner.NodeName}' is already in the cluster.");

            var answer = await client.JoinAsync(_localNodeId, new RestAppliance.AddAppliance
            {
                NodeId = _localNodeId, Ip = _localAddress, Username = PartnerConnectionConfigProvider.Current.SystemUsername, Certificate = ExportCertificate(credentials.Ip)
            });
            Add(partner.Id, credentials.Ip, answer?.Certificate);

            var joined = new List<string> { credentials.Ip };
            if (credentials.JoinPartners)
                foreach (var node in nodes.Where(n => !n.IsLocal && n.Id != _localNodeId && !Appliances.ContainsKey(n.Id)))
                    joined.AddRange(await JoinAsync(new DtoApplianceCredentials { Ip = node.Ip, Username = credentials.Username, Password = credentials.Password }));
            return joined;
        }

        /// <summary>
        /// A node joins this one: it is trusted and kept; this node's address and the certificate it signs its calls
        /// to that node with go back.
        /// </summary>
        public DtoAddAppliance Accept(string nodeId, DtoAddAppliance appliance)
        {
            if (_clients == null)
                throw new InvalidOperationException("Partner nodes are not reachable from this node.");
            if (nodeId == _localNodeId || Appliances.ContainsKey(nodeId))
                throw new InvalidOperationException($"The node '{appliance.Ip}' is already in the cluster.");
            Add(nodeId, appliance.Ip, appliance.Certificate);
            return new DtoAddAppliance { Ip = _localAddress, Username = PartnerConnectionConfigProvider.Current.SystemUsername, Certificate = ExportCertificate(appliance.Ip) };
        }

        private void Add(string nodeId, string ip, string certificate)
        {
            if (string.IsNullOrEmpty(certificate))
                throw new InvalidOperationException($"The node '{ip}' sent no certificate.");
            Directory.CreateDirectory(_certificatesFolder);
            File.WriteAllBytes(CertificatePath(nodeId), Convert.FromBase64String(certificate));
            var appliance = Appliances[nodeId] = CreateAppliance(nodeId, ip);
            Save();
            _applianceChanged.RaiseApplianceAddedEventAsync(new ApplianceAddedEventArgs { Appliance = appliance });
        }

        private void Remove(string nodeId)
        {
            Appliances.TryRemove(nodeId, out var appliance);
            File.Delete(CertificatePath(nodeId));
            Save();
            _applianceChanged.RaiseApplianceRemovedEventAsync(new ApplianceRemovedEventArgs { Appliance = appliance });
        }

        private RemoteStorageAppliance CreateAppliance(string nodeId, string ip) => new RemoteStorageAppliance(nodeId, ip, _localNodeId, _clients, _serviceUser, Remove);

        private void Save() => _records.SetObject(Appliances.Values.Where(a => !a.IsLocal)
            .Select(a => new DtoCommonStorageNode { Id = a.Id, Ip = a.Ip, Username = PartnerConnectionConfigProvider.Current.SystemUsername }).ToList());

        private string CertificatePath(string nodeId) => Path.Combine(_certificatesFolder, nodeId + ".cer");

        private string ExportCertificate(string partnerIp) => Convert.ToBase64String(_securityProvider.GetCertificate(partnerIp).Export(X509ContentType.Cert));
    }
}
