/*
 * Wraps a wizard state as an untyped object under "state", so its JSON shape depends on the value
 * assigned.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class ZeroDayWizardStateModel : ModelObject
    {
        [DataMember(Name = "state")]
        public object State { get; set; }
    }
}
