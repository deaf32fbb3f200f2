using System.Text.RegularExpressions;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Validators
{
    /// <summary>
    /// Host names as RFC 1123 allows them: dot-separated labels of 1 to 63 letters, digits and
    /// hyphens, not starting or ending with a hyphen, 253 characters at most.
    /// </summary>
    public static class HostnameValidator
    {
        private static readonly Regex Label = new Regex("^[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?$");

        public static bool IsHostnameValid(string hostname)
        {
            return !string.IsNullOrEmpty(hostname) && hostname.Length <= 253 && hostname.Split('.').All(Label.IsMatch);
        }
    }
}
