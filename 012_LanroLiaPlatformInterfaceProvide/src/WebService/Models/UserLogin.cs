/*
 * User adapts a DtoUser to IObjectIdentity, taking its Id from the DTO's Uid, and UserToken
 * carries a token string in a data contract.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Data.Model;
using LanroLia.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
#pragma warning disable SA1600
    public class User : IObjectIdentity
    {
        public string Id
        {
            // Reads the Uid through DtoBase; a null UserData throws NullReferenceException.
            get => ((DtoBase)UserData).Uid;
            // Assignments are discarded, so Id always reflects the wrapped DTO.
            set { }
        }

        public DtoUser UserData { get; private set; }

        private User(DtoUser userData)
        {
            this.UserData = userData;
        }

        /// <summary>
        /// The constructor is private, so this explicit conversion is the only way to create a
        /// User.
        /// </summary>
        public static explicit operator User(DtoUser dtoUser)
        {
            User user = new User(dtoUser);

            return user;
        }
    }

    [DataContract]
    public class UserToken
    {
        [DataMember(Name = "token")]
        public string Token
        { get; set; }
    }
#pragma warning restore SA1600
}
