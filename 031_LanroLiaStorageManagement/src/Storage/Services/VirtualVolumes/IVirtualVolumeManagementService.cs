using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.Services.VirtualVolumes
{
    /// <summary>
    /// Represents interface for virtual volume manage service.
    /// </summary>
    public interface IVirtualVolumeManagementService
    {
        /// <summary>
        /// Асинхронно возвращает Отображаемые устройства виртуальных дисков.
        /// </summary>
        /// <param name="nodeId">ID текущего узла.</param>
        /// <param name="groupByLun">Определяет, нужно ли группировать LUN.</param>
        /// <param name="context">Контекст команды.</param>
        /// <returns>The <see cref="Task{TResult}"/> representing the asynchronous, where TResult is list of Virtual Volume Storages.</returns>
        public Task<List<StorageVirtualVolume>> GetVirtualVolumesAsync(string nodeId, bool groupByLun, ICommandContext context);

        /// <summary>
        /// Создает новое устройство
        /// (отправляется сразу на все ноды партнеров, если это HA)
        /// </summary>
        /// <param name="registerParams">Параметры создания</param>
        /// <param name="context">Контекст операции</param>
        public Task RegisterIscsiHaCreationTask(
            DtoVirtualVolumeRegisterParams registerParams,
            ICommandContext context);


        /// <summary>
        /// Фиксирует результат создания устройства
        /// на текущем сервере и начинает его синхронизацию на других серверах в кластере.
        /// </summary>
        /// <param name="dtoVirualVolumeDeleteParams">Параметры создания.</param>
        /// <param name="context">Контекст операции.</param>
        public Task CompleteIscsiHaCreationTask(
            DtoVirualVolumeCompletedParams dtoVirualVolumeDeleteParams,
            ICommandContext context);

        /// <summary>
        /// Создает новое простое виртуальное устройство на указанном сервере.
        /// </summary>
        /// <param name="createStorageParams">Параметры создания виртуального устройства.</param>
        /// <param name="context">Контекст операции.</param>
        /// <returns>Созданное виртуальное устройство.</returns>
        public Task<DtoOperationResult> CreateSimpleVirtualVolumeAsync(
            string nodeId,
            HAVirtualDiskCreationParams createStorageParams,
            ICommandContext context);

        /// <summary>
        /// Создает новой Nvme-tcp виртуальное устройство.
        /// </summary>
        /// <param name="creationParams">Параметры создания виртуального устройства.</param>
        /// <param name="context">Контекст операции.</param>
        /// <returns>Созданное виртуальное устройство.</returns>
        public Task<DtoOperationResult> CreateNvmfVirtualVolumeAsync(
            NvmfVirtualVolumeCreationParams creationParams,
            ICommandContext context);

        /// <summary>
        /// Создает новое Nvme-of HA устройство.
        /// </summary>
        /// <param name="creationParams">Параметры создания устройства.</param>
        /// <param name="context">Контекст операции.</param>
        /// <returns>Созданное виртуальное устройство.</returns>
        public Task<DtoOperationResult> CreateHaNvmfVirtualVolumeAsync(
            HaNvmfVirtualVolumeCreationParams creationParams,
            ICommandContext context);

        /// <summary>
        /// Создает партнерское Nvme-of устройство на ноде-партнере для репликации изменений с главного устройства.
        /// </summary>
        /// <param name="creationParams">Параметры создания устройства.</param>
        /// <param name="context">Контекст операции.</param>
        public Task<DtoOperationResult> CreateNvmfHaPartnerDeviceAsync(
            NvmfHaDeviceCreationParams creationParams,
            ICommandContext context);

        /// <summary>
        /// Удаляет партнерское Nvme-of устройство
        /// </summary>
        /// <param name="deletionParams">Параметры удаления.</param>
        /// <param name="context">Контекст операции.</param>
        public Task<DtoOperationResult> RemoveNvmfHaPartnerDeviceAsync(
            NvmfHaPartnerDeletionParams deletionParams,
            ICommandContext context);

        /// <summary>
        /// Проверяет наличие окружения для spdk в кластере.
        /// Если его нет на данноу узле - создает.
        /// Если указан другой узел - выполняет проверку на нем и передает результат проверки.
        /// </summary>
        /// <param name="context">Контекст операции.</param>
        public Task PrepareSpdkEnvironmentAsync(ICommandContext context);

        /// <summary>
        /// Создает ha-устройство.
        /// </summary>
        /// <param name="createParams">Параметры создания.</param>
        /// <param name="context">Контекст операции.</param>
        public Task<DtoOperationResult> CreateHaVirtualDiskAsync(
            HAVirtualDiskCreationParams createParams,
            ICommandContext context);

        /// <summary>
        /// Изменяет параметры HA-каналов для указанного устройства на конкретном сервере.
        /// </summary>
        /// <param name="haCommunicationChannelsConfig">Параметры каналов.</param>
        /// <param name="context">Контекст операции.</param>
        public Task<DtoOperationResult> ChangeHaCommunicationChannelsAsync(
            HaCommunicationChannelsConfig haCommunicationChannelsConfig,
            ICommandContext context);

        /// <summary>
        /// Изменяет параметры HA-каналов для HA-партнера этого устройства.
        /// </summary>
        /// <param name="haCommunicationChannelsConfig">Параметры каналов.</param>
        /// <param name="context">Контекст операции.</param>
        public Task<DtoOperationResult> ChangePartnerHaChannelsAsync(
            PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig,
            ICommandContext context);

        /// <summary>
        /// Добавляет к указанному устройству HA-партнера.
        /// </summary>
        /// <param name="addParams">Параметры добавления партнера.</param>
        /// <param name="context">Контекст операции.</param>
        /// <returns>Независимый успех операций</returns>
        public Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(
            DtoAddHaPartnerParams addParams,
            ICommandContext context);

        /// <summary>
        /// Удаляет указанных HA-партнеров для устройства.
        /// </summary>
        /// <param name="deleteParams">Параметры удаления.</param>
        /// <param name="context">Контекст операции.</param>
        public Task RemoveHaPartnerAsync(
            DtoDeleteHaPartnerParams deleteParams,
            ICommandContext context);

        /// <summary>
        /// Асинхронно удаляет виртуальное устройство.
        /// </summary>
        /// <param name="nodeId">ID текущего узла.</param>
        /// <param name="virtualVolumeDeleteParams">Параметры удаления виртуального устройства.</param>
        public Task<DtoOperationResult> DeleteVirtualVolumeAsync(
            string nodeId,
            VirtualVolumeDeleteParams virtualVolumeDeleteParams,
            ICommandContext context);

        /// <summary>
        /// Асинхронно редактирует виртуальное устройство.
        /// </summary>
        /// <param name="nodeId">ID текущего узла.</param>
        /// <param name="virtualVolumeEditParams">Параметры редактирования виртуального устройства.</param>
        public Task<DtoOperationResult> EditVirtualVolumeAsync(
            string nodeId,
            VirtualVolumeEditParams virtualVolumeEditParams,
            ICommandContext context);

        /// <summary>
        /// Асинхронно изменяет параметры доступа к диску
        /// </summary>
        /// <param name="changeAccessRightsParams">Параметры изменения доступа</param>
        public Task<DtoOperationResult> ChangeAccessRightsAsync(
            ChangeAccessRightsParams changeAccessRightsParams,
            ICommandContext context);

        /// <summary>
        /// Инициирует асинхронное переключение режима обслуживания для установленного устройства виртуального диска.
        /// </summary>
        /// <param name="editParams">Параметры редактирования.</param>
        public Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams);

        /// <summary>
        /// Инициирует асинхронное обновление HA-устройства.
        /// </summary>
        /// <param name="syncParams">Параметры синхронизации.</param>
        /// <param name="context">Контекст выполнения операции.</param>
        public void HaSynchronization(
            DtoHaSynchronizationParams syncParams,
            ICommandContext context);

        /// <summary>
        /// Помечает как синхронизированными HA-устройства.
        /// </summary>
        /// <param name="syncParams">Параметры синхронизации.</param>
        /// <param name="context">Контекст выполнения операции.</param>
        public void MarkAsSynchronization(
           DtoHaSynchronizationParams syncParams,
           ICommandContext context);

        /// <summary>
        /// Задает приоритеты синхронизации HA-устройства.
        /// </summary>
        /// <param name="editParams">Параметры редактирования.</param>
        public void EditHaSynchronizationPriority(
            DtoEditHaSyncPriority editParams);

        /// <summary>
        /// Изменяем стратегию синхронизации для указанного HA-устройства.
        /// </summary>
        /// <param name="changeParams">Параметры изменения.</param>
        /// <param name="context">Контекст выполнения операции.</param>
        public Task<DtoOperationResult> ChangeHaSyncStrategyAsync(
            DtoStorageChangeSyncStrategyParams changeParams,
            ICommandContext context);
    }
}
