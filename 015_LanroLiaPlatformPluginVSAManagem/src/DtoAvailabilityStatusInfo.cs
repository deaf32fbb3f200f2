namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    /// <summary>
    /// Описывает текущий статус TCP-соединения.
    /// </summary>
    public class DtoAvailabilityStatusInfo : LanroLia.DTO.DtoBase
    {
        /// <summary>
        /// Текущий статус TCP-соединения.
        /// </summary>
        public readonly DtoAvailabilityStatus AvailabilityStatus;
        /// <summary>
        /// Описание статуса доступности хоста.
        /// </summary>
        public readonly string Message;

        /// <summary>
        /// Both members are readonly, so status and message are fixed together at construction and
        /// cannot drift apart afterwards.
        /// </summary>
        public DtoAvailabilityStatusInfo(DtoAvailabilityStatus status, string message)
        {
            this.AvailabilityStatus = status;
            this.Message = message;
        }
    }
}
