using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
    /// <summary>
    /// Used to send actual content of license file
    /// </summary>
    [DataContract]
    public class LicenseApplyModel
    {
        /// <summary>
        /// Gets or sets license
        /// </summary>
        /// <value></value>
        [DataMember(Name = "license")]
        public string License { get; set; }
    }	
}
