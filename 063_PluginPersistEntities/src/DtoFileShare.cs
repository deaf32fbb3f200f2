using System;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace PluginPersist.Entities
{
    /// <summary>
    /// The plugin's stored record of a file share it manages (kept in the plugin's own storage). The
    /// storage key is Id: a new record gets one, and a record saved with the Id of a stored one
    /// replaces it.
    /// </summary>
    [DataContract]
    public class DtoFileShare : DtoBase
    {
        [DataMember]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public override string Uid
        {
            get => Id;
            set => Id = value;
        }

        [DataMember]
        public string ShareUid { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DtoPersistFileShareType Type { get; set; }

        [DataMember]
        public DtoPersistFileShareState State { get; set; }
    }

    /// <summary>
    /// Same order as the management states, so a value maps to the state of the same name or number.
    /// </summary>
    public enum DtoPersistFileShareState
    {
        ACTIVE = 0,
        CREATING,
        MISSING,
        INCOMPLETE,
        ERROR,
        FAILED_TO_IMPORT,
        UNMANAGED,
        RESERVED
    }

    public enum DtoPersistFileShareType
    {
        SMB = 0,
        NFS = 1
    }
}
