namespace LanroLia.Storage.Management.Storage;

/// <summary>
/// Outcome of a licence activation, with the text shown to the user.
/// </summary>
public class LicenseActivateResult
{
    public bool Success { get; set; }
    public string Message { get; set; }
    public DetailedResult DetailedResult { get; set; }
}
