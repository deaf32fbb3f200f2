namespace LanroLia.Common.DTO;

/// <summary>
/// Status codes of an operation result: codes below 10000 count as success.
/// </summary>
public enum OperationStatusCode
{
    Success = 0,
    INTERNAL = 10000,
    INTERNAL_SERVER_ERROR = 10500
}
