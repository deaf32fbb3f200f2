/*
 * Lists the file share types offered for creation; the sequence is null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    [DataContract]
    public class DtoFileShareDefaults : DtoBase
    {
        public IEnumerable<DtoFileShareType> AvailableFileShareTypes { get; set; }
    }
}
