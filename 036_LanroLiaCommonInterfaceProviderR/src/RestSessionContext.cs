/*
 * Carries a single settable user identifier string and nothing else.
 */
namespace LanroLia.Common.InterfaceProvider.Rest
{
    public class RestSessionContext
    {
        public string UserId { get; set; }
    }
}
