namespace LanroLia.Common.DTO;

/// <summary>
/// Status of a storage or account operation.
/// </summary>
public enum EStatus
{
    SUCCESS = 0,
    ERROR,
    Successe,
    Failed,
    kStatusError,
    InvalidArgument
}
