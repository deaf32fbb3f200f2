namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Localization keys named in VisibleMember attributes; each key is resolved on the client.
/// </summary>
public static class Strings
{
    public const string IDS_USER_NAME = "IDS_USER_NAME";
    public const string IDS_FULLUSERNAME_NAME = "IDS_FULLUSERNAME_NAME";
    public const string IDS_USER_EMAIL = "IDS_USER_EMAIL";
    public const string IDS_USER_ROLES = "IDS_USER_ROLES";
}
