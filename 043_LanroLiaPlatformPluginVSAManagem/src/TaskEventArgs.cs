/*
 * Base payload for task events, holding the event's Uid and its LastTaskUid, which must match the
 * node's last cached task Uid.
 */
namespace LanroLia.Platform.Plugin.VSAManagement{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(string uid, string lastTaskUid)
        {
            Uid = uid;
            LastTaskUid = lastTaskUid;
        }

        [DataMember]
        public string Uid { get; private set; }

        [DataMember]
        public string LastTaskUid { get; private set; }
    }
}
