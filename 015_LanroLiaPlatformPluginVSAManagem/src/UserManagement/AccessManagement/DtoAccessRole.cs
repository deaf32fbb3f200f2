using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    /// <summary>
    /// Роль, к которой присвоены права доступа.
    /// </summary>
    /// <typeparam name="T">Тип, предоставляющий возможность использования <see cref="IEnumerator"/> строки.</typeparam>
    public class DtoAccessRole<T>
    {
        /// <summary>
        /// Наименование роли доступа.
        /// </summary>
        public T RoleName { get; set; }
        /// <summary>
        /// Список закрепленных разрешений за ролью.
        /// </summary>
        public IEnumerable<DtoPermissions> Permissions { get; set; }
    }

    /// <summary>
    /// Closed form with DtoRoleType, used by groups and user access data.
    /// </summary>
    public class DtoAccessRole : DtoAccessRole<DtoRoleType>
    { }
}
