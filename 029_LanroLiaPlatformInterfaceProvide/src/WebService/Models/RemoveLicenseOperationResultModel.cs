using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
    /// <summary>
    /// Result of licence removal; returned as the 400 body when Success is false.
    /// </summary>
    [DataContract]
    public class RemoveLicenseOperationResultModel : ModelObject
    {
        /// <summary>
        /// Gets or sets tRue - to operation success , false - oPeration failed
        /// </summary>
        /// <value></value>
        [DataMember(Name = "success")]
        public bool Success { get; set; }
        /// <summary>
        /// Gets or sets message  Contains detail information about success or failed operation 
        /// </summary>
        /// <value></value>
        [DataMember(Name = "message")]
		public string Message { get; set; }
    }
}
