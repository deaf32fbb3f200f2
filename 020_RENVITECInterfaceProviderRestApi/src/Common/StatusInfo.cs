/*
 * Converts a plugin DTO availability status into the web service's status type and pairs it with a
 * message, serialized as status and message. Both fields are readonly, so they can only be set by
 * the constructors.
 */
using Newtonsoft.Json;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    [DataContract]
    public class StatusInfo
    {
        /// <summary>
        /// With no argument the status is Success. Message stays null here unless the two-argument
        /// overload sets it.
        /// </summary>
        public StatusInfo(DtoAvailabilityStatus status = DtoAvailabilityStatus.Success)
        {
            AvailabilityStatus = ConvertStatus(status);
        }

        public StatusInfo(DtoAvailabilityStatus status, string message) : this(status)
        {
            Message = message;
        }

        /// <summary>
        /// A null statusInfo gives GeneralError with an empty message instead of throwing.
        /// </summary>
        public StatusInfo(DtoAvailabilityStatusInfo statusInfo)
        {
            if (statusInfo == null)
            {
                AvailabilityStatus = AvailabilityStatusType.GeneralError;
                Message = "";
                return;
            }

            AvailabilityStatus = ConvertStatus(statusInfo.AvailabilityStatus);
            Message = statusInfo.Message;
        }

        /// <summary>
        /// Leaves both fields at their default values.
        /// </summary>
        [JsonConstructor]
        public StatusInfo()
        {
        }

        [DataMember(Name = "status")]
        public readonly AvailabilityStatusType AvailabilityStatus;

        [DataMember(Name = "message")]
        public readonly string Message;

        /// <summary>
        /// Maps each named DTO value to the status of the same name. Any value not listed in a case
        /// falls back to GeneralError.
        /// </summary>
        private AvailabilityStatusType ConvertStatus(DtoAvailabilityStatus status)
        {
            switch (status)
            {
                case DtoAvailabilityStatus.Success:
                    return AvailabilityStatusType.Success;
                case DtoAvailabilityStatus.Pending:
                    return AvailabilityStatusType.Pending;
                case DtoAvailabilityStatus.ConnectionError:
                    return AvailabilityStatusType.ConnectionError;
                case DtoAvailabilityStatus.InvalidCredentials:
                    return AvailabilityStatusType.InvalidCredentials;
                case DtoAvailabilityStatus.InvalidParameter:
                    return AvailabilityStatusType.InvalidParameter;
                case DtoAvailabilityStatus.GeneralError:
                    return AvailabilityStatusType.GeneralError;                    
                default:
                    return AvailabilityStatusType.GeneralError;                    
            }
        }
    }
}
