using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    /// <summary>
    /// Объект передачи данных, описывающий учетную запись пользователя и с информацией о системном узле, к которому к ней относится.
    /// </summary>
    public class DtoUserNode : DtoUserNodeIdentity
    {
        /// <summary>
        /// Имя учетной записи в сети.
        /// </summary>
        public string NodeName { get; set; } = string.Empty;

        /// <summary>
        /// Полное имя пользователя.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Адрес электронной почты.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Дата создания учетной записи.
        /// </summary>
        public DateTime? CreationTime { get; set; }
    }
}
