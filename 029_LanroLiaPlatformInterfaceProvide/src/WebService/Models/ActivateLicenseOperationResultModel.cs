using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
    /// <summary>
    /// Result of applying a licence; Success reports the outcome and Message gives the details.
    /// </summary>
    [DataContract]
    public class ActivateLicenseOperationResultModel : ModelObject
    {
        /// <summary>
        /// Gets or sets success  true - to operation success , false - operation failed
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
