/*
 * Carries a network adapter's name and description under the uid passed to the base class; code
 * outside this assembly can read both but cannot change them.
 */
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    public class DtoNetworkAdapterInfo : DtoBase
    {
        #region Constructor

        public DtoNetworkAdapterInfo(string uid, string adapterName, string description)
            : base(uid)
        {
            Name = adapterName;
            Description = description;
        }

        #endregion Constructor

        public string Name { get;  internal set; }
        public string Description { get; internal set; }
    }
}
