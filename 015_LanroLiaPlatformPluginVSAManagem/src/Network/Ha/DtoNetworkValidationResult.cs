/*
 * Outcome of an HA network validation: a state, a message that defaults to empty, and an optional
 * description of the adapters involved, with factories for the valid case and other states.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    [DataContract]
    public class DtoNetworkValidationResult
    {
        [DataMember(Name = "result")]
        public DtoNetworkValidationState Result { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Has no DataMember attribute, so it is not part of the serialized contract.
        /// </summary>
        public DtoValidationAdaptersDescription AdaptersDescription { get; set; }

        public static DtoNetworkValidationResult Valid() =>
            new DtoNetworkValidationResult { Result = DtoNetworkValidationState.Valid };

        /// <summary>
        /// Stores whichever state the caller passes along with the message; nothing here checks
        /// that the state differs from Valid.
        /// </summary>
        public static DtoNetworkValidationResult Misconfigured(DtoNetworkValidationState validationResult,
                                                               string message) =>
            new DtoNetworkValidationResult { Result = validationResult, Message = message };
    }
}
