/*
 * Validation rule that fails when the value is null or its ToString() returns an empty string.
 */
using System.ComponentModel.DataAnnotations;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models.DataValidations
{
    public class DisableNullOrEmptyValueAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {            
            return !string.IsNullOrEmpty(value?.ToString());
        }
    }
}
