namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Тип роли сетевого адаптера
    /// </summary>
    public enum NetworkAdapterRoleType
    {
        /// <summary>
        /// 0 - Не назначен
        /// </summary>
        Unassigned,

        /// <summary>
        /// 1 - ISCSI
        /// </summary>
        ISCSI,

        /// <summary>
        /// 2 - Management
        /// (менеджмент-сеть)
        /// </summary>
        Management,

        /// <summary>
        /// 3 - Replica
        /// </summary>
        Replica
    }
}
