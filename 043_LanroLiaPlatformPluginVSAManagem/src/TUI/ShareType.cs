/*
 * Kinds of file share listed in the storage file: NFS or SMB.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.TUI
{
    public enum ShareType
    {
        NFS,
        SMB
    }
}
