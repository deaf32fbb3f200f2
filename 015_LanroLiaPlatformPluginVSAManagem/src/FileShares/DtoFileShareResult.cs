/*
 * Final state of a file-share operation, typed to the DtoFileShareFinal codes.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareResult : DtoFinalState<DtoFileShareFinal>
{
}
