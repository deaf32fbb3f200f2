namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

/// <summary>
/// Explicit numbers keep the wire values fixed. Add new codes at the end.
/// </summary>
public enum DtoFileShareFinal
{
    Done = 0,
    /// <summary>
    /// Marks an operation still in progress rather than a final outcome.
    /// </summary>
    Pending = 1,
    /// <summary>
    /// True and False answer yes or no queries, as distinct from Done.
    /// </summary>
    True = 2,
    False = 3,
    ErrorGeneral = 4,
    ErrorUnknownNode = 5,
    ErrorUnknownFileShare = 6,
    ErrorUnknownReserve = 7,
    ErrorFileShareAlreadyExists = 8,
    ErrorFileShareAlreadyDeleting = 9,
    ErrorParametersConflict = 10,
    ErrorExpiredReserve = 11,
    ErrorAlreadyReserved = 12,
    ErrorUnauthorised = 13,
    ErrorHasNoRights = 14,
}
