/*
 * Holds one command string as a plain settable property.
 */
using System.Dynamic;
using System.Web;
using Newtonsoft.Json;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    public class CommandDescriptor
    {
        public string Command { get; set; }
    }
}
