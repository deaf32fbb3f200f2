/*
 * Keeps the first-run wizard settings as JSON in a DtoVSADataContainer in the platform's
 * persistent storage. It follows the same load, default, save and remove pattern as the per-user
 * UI settings provider, but uses one fixed key shared by everyone. On the first read, defaults
 * with ShowEULA false and RunZeroDayWizard true are saved and returned; later reads deserialize
 * the stored JSON. Without storage, GetObject returns null and writes and removals do nothing.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Services;
using LanroLia.Common.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using LanroLia.Utils.Serialization;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders
{
    public class ZeroDayWizardSettingsProviderJson : DataProviderBase<DtoZeroDayWizardSettings>
    {
        /// <summary>
        /// A single fixed key, so one record serves the whole installation. Changing it makes the
        /// stored settings unreachable, and defaults are created again.
        /// </summary>
        private const string ZeroDayWizardDataContainerGuid = "005B8757-6EA4-47B2-B961-4F12A402CE3E";

        private IPersistStorage _persistStorage;
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public ZeroDayWizardSettingsProviderJson()
        {
            // The storage is resolved once, and is null when no IPersistService is available.
            _persistStorage = VSAManagmentRestProvider.Platform.Services.GetService<IPersistService>()?.Storage;
        }

        /// <summary>
        /// Получить настройки мастера первого запуска.
        /// </summary>
        /// <returns>Объект.</returns>
        public override DtoZeroDayWizardSettings GetObject()
        {
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            var dataContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());
            // Если настройки ещё не сохранялись, сохраняем и возвращаем настройки по умолчанию
            if (dataContainer == null)
            {
                // Saving the defaults on the first read means later reads see RunZeroDayWizard
                // true until SetObject changes it.
                var defaultObj = GetDefaultObject();
                dataContainer = new DtoVSADataContainer(GetUid(), ObjectToJson(defaultObj));
                _persistStorage?.SaveObject(dataContainer);
                return defaultObj;
            }

            return JsonToObject(dataContainer.Data);
        }

        /// <summary>
        /// Метод сохранения объекта.
        /// </summary>
        /// <param name="setings">Сохраняемый объект.</param>
        public override void SetObject(DtoZeroDayWizardSettings setings)
        {
            // A null argument is stored as null data, which GetObject later returns as null.
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(setings)));
        }

        /// <summary>
        /// Метод удаления объекта.
        /// </summary>
        /// <param name="obj">Удаляемый объект.</param>
        public override void RemoveObject(DtoZeroDayWizardSettings obj)
        {
            // Deletes by the fixed key, so the next GetObject recreates the defaults.
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        /// <summary>
        /// Unlike the per-user providers, the base key is not used, only the constant.
        /// </summary>
        protected override string GetUid()
        {
            return ZeroDayWizardDataContainerGuid;
        }

        /// <summary>
        /// Метод получения объекта по умолчанию.
        /// </summary>
        /// <returns>Объект.</returns>
        protected override DtoZeroDayWizardSettings GetDefaultObject()
        {
            return new DtoZeroDayWizardSettings()
            {
                ShowEULA = false,
                RunZeroDayWizard = true
            };
        }

        /// <summary>
        /// Преобразовать объект в JSON.
        /// </summary>
        /// <param name="dtoZeroDayWizardSettings">Объект настроек мастера.</param>
        /// <returns>JSON.</returns>
        private string ObjectToJson(DtoZeroDayWizardSettings dtoZeroDayWizardSettings)
        {
            try
            {
                if (dtoZeroDayWizardSettings == null)
                    return null;

                return JsonSerializationHelper.ToJsonNew(dtoZeroDayWizardSettings);
            }
            catch (Exception e)
            {
                _logger.Error($"{nameof(ZeroDayWizardSettingsProviderJson)}:{nameof(ObjectToJson)} method failed. Error message: {e.Message}");
                _logger.Debug("StackTrace: " + e.StackTrace);
                // Serialization errors are logged, then rethrown to SetObject or GetObject.
                throw;
            }
        }

        /// <summary>
        /// Преобразовать JSON в объект.
        /// </summary>
        /// <param name="data">JSON.</param>
        /// <returns>Объект настроек мастера.</returns>
        private DtoZeroDayWizardSettings JsonToObject(string data)
        {
            // Empty or null stored data yields null rather than defaults.
            if (string.IsNullOrEmpty(data))
                return null;

            try
            {
                var settings = JsonSerializationHelper.FromJsonNew<DtoZeroDayWizardSettings>(data);
                return settings;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message ?? "");
                _logger.Debug("Stack Trace: " + e.StackTrace);
                // Unreadable JSON returns defaults without rewriting storage, so the fallback
                // repeats on each read.
                return GetDefaultObject();
            }
        }
    }
}
