/*
 * Fixed success texts placed in operation results as compile-time constants; most are used as they
 * stand.
 */
namespace LanroLia.Storage.Management.OperationsMessages
{
    internal class SuccessMessages
    {
        public const string MSG_SUCCESS_OPERATION   = "Success";
        public const string MSG_STORAGE_NODE_CONNECTED = "Storage node connected";
        public const string MSG_USABLE_CAPACITY_HAS_EXTENDED = "Usable capacity has extended";
        public const string MSG_USABLE_CAPACITY_HAS_NOT_CHANGED = "Usable capacity has not changed";
        public const string MSG_DISK_STATE_HAS_NOT_CHANGED = "Disk state has not changed";
        public const string MSG_DISK_STATE_HAS_CHANGED_TO_READY = "Disk state has changed to Ready";
        /// <summary>
        /// Template with the disk name in {0} and the pool name in {1}, giving "Disk 'sdb' is
        /// detached from pool 'tank'".
        /// </summary>
        public const string MSG_DETACH_DISK = "Disk '{0}' is detached from pool '{1}'";
    }
}
