/*
 * Lists HA validation protocols; ISCSI is zero and therefore the default.
 */
namespace LanroLia.Storage.Management.Storage.Services.NodesValidation
{
    public enum HaValidateProtocol
    {
        ISCSI,
        NVFM
    }
}
