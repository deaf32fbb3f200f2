namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance
{
    /// <summary>
    /// Appliance type enum
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum ApplianceTypeEnum
    {
        /// <summary>
        /// Remote Appliance 
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        Remote = 0,
        /// <summary>
        /// Local Appliance
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        Local = 1,
    }
}
