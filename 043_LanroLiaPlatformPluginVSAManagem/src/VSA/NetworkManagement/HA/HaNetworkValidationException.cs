/*
 * Exception that carries a DtoNetworkValidationState alongside its message, so the catcher can
 * tell which validation outcome caused the failure. One constructor also keeps the underlying
 * exception as the inner exception.
 */
using System;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    internal class HaNetworkValidationException : Exception
    {
        public DtoNetworkValidationState ValidationResult { get; }

        public HaNetworkValidationException(DtoNetworkValidationState validationResult, string message, Exception innerException) : base(message, innerException)
        {
            ValidationResult = validationResult;
        }

        public HaNetworkValidationException(DtoNetworkValidationState validationResult, string message) : base(message)
        {
            ValidationResult = validationResult;
        }
    }
}
