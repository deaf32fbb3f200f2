using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.Command;

namespace LanroLia.Storage.Management.Storage.Services.VTL
{
    /// <summary>
    /// Represents interface for VTL management service.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public interface IVTLDevicesManagementService
    {
        /// <summary>
        /// Асинхронно возвращает список VTL Device.
        /// </summary>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is list of VTL devices.</returns>
        public Task<List<DtoStorageVTLDevice>> GetVTLDevicesAsync(string nodeId, ICommandContext context);

        /// <summary>
        /// Асинхронно создает VTL-устройство и возвращает его конечную конфигурацию.
        /// </summary>
        /// <param name="createVTLDeviceParams">Параметры создания VTL-устройства.</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is <see cref="Task"/>.</returns>
        public Task CreateVTLDeviceAsync(DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context);

        /// <summary>
        /// Асинхронно добавляет слоты для VTL устройства
        /// и ленты в них
        /// </summary>
        /// <param name="vtlId">ID VTL-устройства</param>
        /// <param name="nodeId">ID узла</param>
        /// <param name="addVTLTapeParams">Параметры добавления</param>
        public Task AddVtlTapeAsync(string vtlId,
            string nodeId,
            DtoAddVTLTapeParams addVTLTapeParams,
            ICommandContext context);

        /// <summary>
        /// Асинхронно удаляет VTL-устройство и его слоты.
        /// </summary>
        /// <param name="deleteVTLDeviceParams">Параметры удаления VTL-устройства.</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is <see cref="Task"/>.</returns>
        public Task DeleteVTLDeviceAsync(DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context);

        /// <summary>
        /// Асинхронно устанавливает защиту от записи для виртуальных лент.
        /// </summary>
        /// <param name="writeProtectTapeParams">Парамерты установки защиты.</param>
        /// <param name="context">Контекст выполнения комманды.</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is <see cref="Task"/>.</returns>
        public Task WriteProtectOfTapesAsync(DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context);

        /// <summary>
        /// Асинхронно перемещает ленты.
        /// </summary>
        /// <param name="moveVTLTapeParams">Параметры перемещения.</param>
        /// <param name="context">Контекст выполнения комманды.</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is <see cref="Task"/>.</returns>
        public Task MoveVTLTapesAsync(DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context);

        /// <summary>
        /// Асинхронно удаляет виртуальные ленты.
        /// </summary>
        /// <param name="deleteVtlTapesParams">Параметры удалений виртуальных лент.</param>
        /// <param name="context">Контекст выполнения комманды.</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is <see cref="Task"/>.</returns>
        public Task DeleteVtlTapesAsync(DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context);
    }
}
