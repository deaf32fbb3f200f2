/*
 * Carries login input: username, password and autologin flag, or a token with a validated flag.
 */
using LanroLia.DTO;

namespace LanroLia.Common.Authentication.DTO
{
    public class DtoLoginParams : DtoBase
    {
        public string Username {get;set;}
        public string Password {get;set;}
        public bool Autologin {get;set;}
        public string Token {get;set;}
        public bool IsTokenValidated {get;set;}
    }
}
