/*
 * Event payload carrying the task a node added, together with the inherited event Uid and
 * LastTaskUid.
 */
namespace LanroLia.Platform.Plugin.VSAManagement{
    using System.Runtime.Serialization;

    [DataContract]
    public class TaskAddedEventArgs : TaskEventArgs
    {
        public TaskAddedEventArgs(string uid, string lastTaskUid, VsaTask task) : base(uid, lastTaskUid)
        {
            Task = task;
        }

        [DataMember]
        public VsaTask Task { get; private set; }
    }
}
