using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    /// <summary>
    /// Объект передачи данных информации о предоставленных пользователю правах.
    /// </summary>
    public class DtoUserAccessData
    {
        /// <summary>
        /// Идентификация узла хранения и пользователя к которому относится информация.
        /// </summary>
        public DtoUserNodeIdentity UserIdentity => User;

        /// <summary>
        /// Информация о пользователе, к которому относится информация.
        /// </summary>
        public DtoUserNode User { get; set; }

        /// <summary>
        /// Признак редактируемости пользователя.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Тип, формирующей права.
        /// </summary>
        public DtoAccessModifiersType ModifiersType { get; set; }

        /// <summary>
        /// Roles assigned to the user directly; roles that come through Groups are listed there.
        /// </summary>
        public IEnumerable<DtoAccessRole> RolesLinkedToUser { get; set; }

        /// <summary>
        /// Информация о группах, в которых состоит пользователь.
        /// </summary>
        public IEnumerable<DtoAccessGroup> Groups { get; set; }

        /// <summary>
        /// Признак применимости опции.
        /// </summary>
        public bool HasSshAccess { get; set; }
    }
}
