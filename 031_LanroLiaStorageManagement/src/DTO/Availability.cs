/*
 * Serializable availability levels, from NONE through HighAvailability.
 */
namespace LanroLia.Storage.Management.DTO;

[Serializable]
public enum Availability
{
    NONE,

    SIMPLE,

    DOWN,

    LimitedAvailability,

    HighAvailability
}
