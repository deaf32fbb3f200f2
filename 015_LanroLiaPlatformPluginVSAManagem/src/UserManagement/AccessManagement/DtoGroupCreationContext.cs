using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    /// <summary>
    /// Создание группы доступа.
    /// </summary>
    /// <typeparam name="T">Тип, предоставляющий возможность использования <see cref="IEnumerator"/> строки.</typeparam>
    [DataContract]
    public class DtoGroupCreationContext<T>
    {
        /// <summary>
        /// Описание группы.
        /// <remarks>Длина описания не должны превышать 150 символов.</remarks>
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Название группы.
        /// </summary>
        [DataMember(Name = "groupName")]
        public string GroupName { get; set; } = string.Empty;

        /// <summary>
        /// Идентификаторы назначаемых ролей.
        /// </summary>
        [DataMember(Name = "rolesToInclude")]
        public IEnumerable<T> RolesToInclude { get; set; } = Enumerable.Empty<T>();
    }

    /// <summary>
    /// DataContract is repeated here because the attribute is not inherited; without it this
    /// subclass falls back to default serialization. The member names come from the base class:
    /// description, groupName and rolesToInclude.
    /// </summary>
    [DataContract]
    public class DtoGroupCreationContext : DtoGroupCreationContext<DtoRoleType>
    { }
}
