/*
 * Holds a version string and a list of storage pools that starts out empty.
 */
namespace LanroLia.Storage.Management.DTO.ApplianceConfiguration
{
    public class DtoApplianceConfiguration
    {
        public string Version { get; set; }

        public List<DtoPersistStoragePool> Pools { get; set; } = new List<DtoPersistStoragePool>();
    }
}
