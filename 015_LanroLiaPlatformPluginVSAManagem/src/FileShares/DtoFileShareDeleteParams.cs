/*
 * Identifies a file share to delete by its type, node and share uid, with a flag requesting forced
 * deletion.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    [DataContract]
    public class DtoFileShareDeleteParams : DtoBase
    {
        public DtoFileShareType FileShareType { get; set; }

        public bool Forced { get; set; }

        public string NodeId { get; set; } = string.Empty;

        public string FileShareUid { get; set; } = string.Empty;
    }
}
