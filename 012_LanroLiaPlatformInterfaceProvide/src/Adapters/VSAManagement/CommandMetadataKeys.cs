/*
 * Inherits everything from DtoCommandMetadataKeys and adds no members of its own.
 */
using LanroLia.Platform.Plugin.VSAManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;

public class CommandMetadataKeys : DtoCommandMetadataKeys
{
}
