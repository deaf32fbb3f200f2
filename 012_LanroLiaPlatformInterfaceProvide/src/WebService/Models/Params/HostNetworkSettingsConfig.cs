/*
 * Request body carrying a new host name that validates itself through IValidatableObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using LanroLia.Platform.InterfaceProvider.VSAManagement.Validators;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class HostNetworkSettingsConfig : IValidatableObject
  {
    [DataMember(Name = "hostname")]
    public string HostName { get; set; }

    /// <summary>
    /// Returns an empty list when HostnameValidator accepts HostName, otherwise a single result
    /// whose message quotes the rejected value.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(
      ValidationContext validationContext)
    {
      var validationResults = new List<ValidationResult>();

      if (!HostnameValidator.IsHostnameValid(HostName))
      {
        validationResults.Add(new ValidationResult($"Hostname: '{HostName}' invalid"));
      }

      return validationResults;
    }
  }
}
