/*
 * Flat list of outcome codes for file-share operations, mixing upper-case codes with Pascal-case
 * ones. Values are implicit, so inserting a member renumbers every member after it.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

/// <summary>
/// Outcome of a file-share operation: the codes the file-service scripts' answers are mapped to.
/// </summary>
public enum DtoFileShareFinal
{
    /// <summary>
    /// NO_ERROR is zero, so an unset field of this type reads as NO_ERROR.
    /// </summary>
    NO_ERROR,
    Success,
    True,
    PENDING,
    INTERNAL_ERROR,
    INVALID_ARGUMENT,
    NOT_FOUND,
    NOT_SUPPORTED,
    ALREADY_EXISTS,
    ALREADY_RESERVED,
    ORPHANED_RESOURCES,
    IN_USE,
    OBJECT_NOT_FOUND,
    WRONG_SHARE_TYPE,
    ERR_BAD_REQUEST,
    ERR_HV,
    ERR_NOT_ENOUGH_MEMORY,
    ERR_OP_NOTALLOW,
    ERR_RESERVATION_CONFLICT,
    ERR_SHARE_HAS_RESERVATION,
    ERR_SHARE_NOTFOUND,
    ERR_UNAUTHORISED,
    ERR_UNKNOWN_SMB_TYPE,
    ERR_WRONG_NODE,
    /// <summary>
    /// Pascal-case names such as NotFound are separate values from NOT_FOUND and OBJECT_NOT_FOUND,
    /// so a check for one does not match the others.
    /// </summary>
    AlreadyExist,
    BadRequest,
    BaseComponentMissing,
    Conflict,
    InvalidPassword,
    InvalidPath,
    InvalidState,
    InvalidUserName,
    NameConflict,
    NotFound,
    NotFoundFileShare,
    UnsupportedVersion,
}
