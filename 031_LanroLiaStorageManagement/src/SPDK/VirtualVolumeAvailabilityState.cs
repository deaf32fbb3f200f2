/*
 * Lists availability states; Unknown is zero, so an unset value reads Unknown.
 */
namespace LanroLia.Storage.Management.SPDK
{
    enum VirtualVolumeAvailabilityState
    {
        Available = 1,
        Unavailable = 2,
        Unknown = 0
    }
}
