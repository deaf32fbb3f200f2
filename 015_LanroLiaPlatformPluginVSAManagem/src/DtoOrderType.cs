namespace LanroLia.Platform.Plugin.VSAManagement.DTO;

/// <summary>
/// Order type.
/// </summary>
public enum DtoOrderType
{
    /// <summary>
    /// Ascending.
    /// </summary>
    Ascending = 0,
    /// <summary>
    /// Descending.
    /// </summary>
    Descending = 1,
    Asc = Ascending,
    Desc = Descending
}
