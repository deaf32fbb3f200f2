using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.Services.Volumes
{
    /// <summary>
    /// Provides an options to manipulate storage volumes.
    /// </summary>
    public interface IVolumeManagementService
    {
        /// <summary>
        /// Асинхронно получает информацию о томах.
        /// </summary>
        /// <param name="getVolumesInfo">Объект запроса с информацией о томах.</param>
        /// <param name="context">Контекст выполнения Command-запроса дескрипторов доступа.</param>
        /// <returns>Возвращает объект <see cref="Task{TResult}"/>, представляющий асинхронную операцию, где TResult - информация о томах.</returns>
        /// <exception cref="CommandRuntimeException">Если операция была отменена.</exception>
        Task<DtoVolumesInfo> GetVolumesInfoAsync(DtoGetVolumesInfo getVolumesInfo, ICommandContext context);

        /// <summary>
        /// Асинхронно возвращает список используемых дисков
        /// </summary>
        /// <param name="nodeId">Идентификатор узла</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is list of used disks.</returns>
        public Task<List<StorageVolume>> GetStorageVolumesAsync(string nodeId, ICommandContext context);

        /// <summary>
        /// Асинхронно создает том и возвращает его конфигурацию.
        /// </summary>
        /// <param name="createStorageVolumesParams">Параметры создания тома.</param>
        /// <returns>The <see cref="Task{TResult}"/> Результат операции.</returns>
        public Task<DtoOperationResult> CreateStorageVolumeAsync(string nodeId, CreateStorageVolumesParams createStorageVolumesParams, ICommandContext cmdContext);

        /// <summary>
        /// Асинхронно редактирует том и возвращает его итоговую конфигурацию.
        /// </summary>
        /// <param name="editStorageVolumeParams">Параметры редактирования тома.</param>
        /// <returns>The <see cref="Task{TResult}"/> Результат операции.</returns>
        public Task<DtoOperationResult> EditStorageVolumeAsync(string nodeId, EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext);
        /// <summary>
        /// Асинхронно удаляет том.
        /// </summary>
        /// <param name="deleteStorageVolumeParams">Параметры удаления тома.</param>
        /// <returns>The <see cref="Task{TResult}"/> Результат операции.</returns>
        public Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext);
    }
}
