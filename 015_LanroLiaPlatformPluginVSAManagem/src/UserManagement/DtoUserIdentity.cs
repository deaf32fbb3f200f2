using LanroLia.DTO;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    /// <summary>
    /// A user as the plugin hands it out: id, name and the system the account comes from.
    /// </summary>
    public class DtoUserIdentity : DtoBase, IUserIdentity<string>, IUserIdentity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OriginSystem { get; set; }
    }
}
