using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    /// <summary>
    /// Модель выходного результата задачи.
    /// </summary>
    public class DtoFinalState<TState> : DtoBase
    {
        /// <summary>
        /// Конечный статус выполнения асинхронной задачи.
        /// </summary>
        public TState State { get; set; }
        /// <summary>
        /// Сообщение об ошибке если задача была исполнена с исключением.
        /// </summary>
        public string Message { get; set; }
    }
}
