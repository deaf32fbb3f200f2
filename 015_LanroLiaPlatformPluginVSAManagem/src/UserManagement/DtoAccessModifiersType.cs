/*
 * Access modifiers as the bit values 0, 1 and 2, so Internal and VCenter can be combined.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;

public enum DtoAccessModifiersType
{
    Regular = 0x00,
    Internal = 0x01,
    VCenter = 0x02,
}
