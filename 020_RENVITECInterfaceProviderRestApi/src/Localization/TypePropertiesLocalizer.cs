using System.Reflection;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Localization;

/// <summary>
/// Gives the localization key of a member of a type: the Uid of its VisibleMember attribute.
/// </summary>
public static class TypePropertiesLocalizer
{
    public static string GetLocalizationKey<T>(string memberName)
    {
        var member = (MemberInfo)typeof(T).GetProperty(memberName) ?? typeof(T).GetField(memberName);
        return member?.GetCustomAttribute<VisibleMemberAttribute>()?.Uid;
    }
}
