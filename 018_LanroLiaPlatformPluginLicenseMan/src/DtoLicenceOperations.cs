/*
 * Two result objects, both derived from DtoBase, report whether a licence activation or removal
 * succeeded, along with an accompanying message.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.LicenseManager.DTO;
public class DtoActivateLicenceOperationResult: DtoBase{
    public bool Success { get; set; }
    public string Message { get; set; }

}

public class DtoRemoveLicenceOperationResult: DtoBase
{
    public bool Success { get; set; }
    public string Message { get; set; }
}
