/*
 * Event payload carrying a node's changed task, together with the inherited event Uid and
 * LastTaskUid.
 */
namespace LanroLia.Platform.Plugin.VSAManagement{
    using System.Runtime.Serialization;

    [DataContract]
    public class TaskChangedEventArgs : TaskEventArgs
    {
        public TaskChangedEventArgs(string uid, string lastTaskUid, VsaTask task) : base(uid, lastTaskUid)
        {
            Task = task;
        }

        [DataMember]
        public VsaTask Task { get; private set; }
    }
}
