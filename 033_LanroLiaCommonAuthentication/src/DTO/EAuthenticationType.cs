/*
 * Credential schemes used by IAuthenticationData; None is the enum's default value.
 */
namespace LanroLia.Common.Authentication.DTO
{
    public enum EAuthenticationType
    {
        None,
        Chap,
        MutualChap,
        Basic
    }
}
