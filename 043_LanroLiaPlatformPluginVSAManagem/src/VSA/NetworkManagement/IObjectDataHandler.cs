namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;

/// <summary>
/// Allows to handle application specific data before convert to DTO model.
/// </summary>
internal interface IObjectDataHandler<T>
{
    /// <summary>
    /// Handle additional properties for exists object.
    /// </summary>
    void HandleAdditionalProperties(ref T objectData);
}
