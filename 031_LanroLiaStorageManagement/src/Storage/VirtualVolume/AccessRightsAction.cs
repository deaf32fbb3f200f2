namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Операции изменения прав доступа
    /// </summary>
    public enum AccessRightsAction
    {
        /// <summary>
        /// Отозвать линк
        /// </summary>
        Deny = 0,
        /// <summary>
        /// Добавить линк
        /// </summary>
        AllowAll = 1,
    }
}
