using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    /// <summary>
    /// Объект передачи данных, описывающий группу доступа к программному комплексу.
    /// </summary>
    public class DtoAccessGroup
    {
        /// <summary>
        /// A public field, not a property, unlike the other members of this class.
        /// </summary>
        public string Id;
        
        /// <summary>
        /// Наименование группы.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Описание группы.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Признак редактируемости группы.
        /// </summary>
        public bool IsEditable { get; set; }
        /// <summary>
        /// Идентификаторы ролей, назначенные группе.
        /// </summary>
        public IEnumerable<DtoAccessRole> Roles { get; set; }
    }
}
