using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    /// <summary>
    /// Разрешение с указанием модели ресурса
    /// и коллекции действий над ним.
    /// </summary>
    public class DtoPermissions
    {
        /// <summary>
        /// Описание модели предоставляемых прав.
        /// </summary>
        /// <remarks>
        /// Тип, краткий и полный список типов ресурсов см. в таблице values.
        /// Для динамического изменения предоставляемых прав, разрешения
        /// должны быть перечислены. Перечисление <see cref="DtoAccessType"/>
        /// содержит множество значений, которые возможно назначить для каждого
        /// типа ресурса.
        /// </remarks>
        public string ResourceName { get; set; }
        /// <summary>
        /// Предоставляемые в рамках модели <see cref="ResourceName"/> права.
        /// </summary>
        /// <remarks>
        /// Перечисление <see cref="DtoAccessType"/> содержит полный список значений,
        /// которые можно назначать в рамках типа ресурса <see cref="ResourceName"/>.
        /// </remarks>
        public IEnumerable<DtoAccessType> AccessModes { get; set; }
    }
}
