/*
 * Wraps a single login token string, exchanged under the data member name "token".
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Login
{
    [DataContract]
    public class AccessToken
    {
        [DataMember(Name = "token")]
        public string Token { get; set; }

        /// <summary>
        /// Lets a deserializer create an instance before it sets Token.
        /// </summary>
        public AccessToken()
        {
        }

        public AccessToken(string value)
        {
            Token = value;
        }
    }
}
