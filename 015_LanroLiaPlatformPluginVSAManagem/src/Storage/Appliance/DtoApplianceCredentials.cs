/*
 * Access details for an appliance by IP: user name, password, a token and a flag for joining
 * partners.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoApplianceCredentials : DtoBase
    {
        public string Ip { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool JoinPartners { get; set; }
        public string Token { get; set; }
    }
}
