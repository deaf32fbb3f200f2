/*
 * Specializes the generic final-state DTO so that it carries DtoFileShareFinal values for file
 * shares.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareFinalState
    : DtoFinalState<DtoFileShareFinal>
{
}
