/*
 * Link state of a network adapter; Unknown is zero and the default.
 */
namespace LanroLia.NetworkManager.DTO.Enums;

public enum NetworkAdapterStatus
{
    Unknown = 0,
    Up = 1,
    Down = 2
}
