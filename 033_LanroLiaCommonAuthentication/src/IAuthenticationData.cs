/*
 * Read-only credential set: a plain login and password, CHAP and mutual-CHAP name and password
 * pairs, and the scheme as an EAuthenticationType.
 */
using LanroLia.Common.Authentication.DTO;

namespace LanroLia.Common.Authentication
{
    public interface IAuthenticationData
    {
        string Login { get; }
        string Password { get; }
        string ChapLogin { get; }
        string ChapPassword { get; }
        string MutualChapName { get; }
        string MutualChapPassword { get; }

        EAuthenticationType AuthenticationType { get; }
    }
}
