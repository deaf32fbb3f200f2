/*
 * Data contracts for an adapter's RDMA support flag as read from script JSON, plus a variant tied
 * to a node.
 */
using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.NetworkManagement.RDMA
{
   [DataContract]
   public class RdmaSupportInfo
   {
      /// <summary>
      /// JSON key "adapter_name"; stays empty when the key is absent.
      /// </summary>
      [DataMember(Name = "adapter_name")]
      public string AdapterName { get; set; } = string.Empty;

      [DataMember(Name = "rdma_support")]
      public bool RdmaSupport { get; set; }
   }

   /// <summary>
   /// Pairs an adapter's RDMA result with the id of its node.
   /// </summary>
   public class RdmaNodeSupportInfo : RdmaSupportInfo
   {
      public string NodeId { get; set; }
   }
}
