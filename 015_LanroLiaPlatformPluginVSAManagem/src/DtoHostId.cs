namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    /// <summary>
    /// Идентификатор хоста.
    /// </summary>
    public class DtoHostId : LanroLia.DTO.DtoBase
    {
        /// <summary>
        /// IP-адрес.
        /// </summary>
        public string Ip;
        /// <summary>
        /// Порт.
        /// </summary>
        public int Port;
        /// <summary>
        /// Имя.
        /// </summary>
        public string Name;
    }
}
