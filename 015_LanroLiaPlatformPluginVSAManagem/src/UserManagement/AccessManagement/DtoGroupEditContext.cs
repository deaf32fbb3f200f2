/*
 * Reuses the group creation contract for edits without adding members; the non-generic form fixes
 * roles to DtoRoleType.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    [DataContract]
    public class DtoGroupEditContext<T> : DtoGroupCreationContext<T>
    { }

    [DataContract]
    public class DtoGroupEditContext : DtoGroupEditContext<DtoRoleType>
    { }
}
