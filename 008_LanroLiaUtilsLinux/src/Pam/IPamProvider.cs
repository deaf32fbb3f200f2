/*
 * Declares the password check that PamUtilsManager calls, whichever PAM client is configured.
 */
namespace LanroLia.Utils.Linux.Pam
{
    interface IPamProvider
    {
        bool Authenticate(string user, string password, out string errorMessage);
    }
}
