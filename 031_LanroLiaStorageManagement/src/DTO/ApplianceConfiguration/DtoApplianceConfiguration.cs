namespace LanroLia.Storage.Management.DTO.ApplianceConfiguration
{
    public class DtoApplianceConfiguration
    {
        public string Version { get; set; }
    }
}
