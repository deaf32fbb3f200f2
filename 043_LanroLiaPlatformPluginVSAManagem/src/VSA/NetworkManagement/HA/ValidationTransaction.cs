/*
 * Holds one validation transaction: a fresh GUID string id, a snapshot of the adapter settings it
 * covers, and a cancellation source that the coordinator cancels when the transaction ends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    [System.Serializable]
    [DataContract]
    internal class ValidationTransaction
    {
        [DataMember(Name = "id")]
        public string Id { get; }
        
        [DataMember(Name = "data")]
        internal IReadOnlyCollection<DtoNetworkAdapter> AdaptersSettings { get; }
        
        /// <summary>
        /// This property is not a DataMember, so data contract serialization skips it.
        /// </summary>
        internal CancellationTokenSource CancellationTokenSource { get; } 

        public ValidationTransaction(string id, IReadOnlyCollection<DtoNetworkAdapter> adaptersSettings)
        {
            Id = id;
            AdaptersSettings = adaptersSettings;
            CancellationTokenSource = new CancellationTokenSource();
        }

        public static ValidationTransaction Create(IEnumerable<DtoNetworkAdapter> adaptersSettings)
        {
            var id = System.Guid.NewGuid().ToString();
            // ToList copies the input, so later changes to the caller's collection do not alter
            // the held adapters.
            return new ValidationTransaction(id, adaptersSettings.ToList());
        }
    }
}
