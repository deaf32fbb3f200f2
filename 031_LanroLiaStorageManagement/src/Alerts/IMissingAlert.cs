/*
 * Declares the single entry point that records missing-volume alerts from a volume list.
 */
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Alerts;

public interface IMissingAlert
{
    void GenerateMissingLunAlert(List<StorageVirtualVolume> virtualVolumes);
}
