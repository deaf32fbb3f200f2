/*
 * Mutable outcome of a license removal: success flag plus message text.
 */
namespace LanroLia.Storage.Management.Storage;

public class LicenseRemoveResult
{
    public bool Success  { get; set; }
    public string Message { get; set; }
}
