/*
 * Keeps each user's UI main settings as a JSON string inside a DtoVSADataContainer in the
 * platform's persistent storage, keyed by the base key plus the user id. GetObject loads the
 * container. On the first read for a user it saves the defaults and returns them; otherwise it
 * deserializes the stored JSON. SetObject overwrites the record, and RemoveObject deletes it by
 * key. Without persistent storage, GetObject returns null and writes and removals do nothing.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Services;
using LanroLia.Common.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Creators;
using LanroLia.Utils.Serialization;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders
{
    public class UiMainSettingsProviderJson : DataProviderBase<DtoUiMainSettings>
    {
        private string _userId;
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        private IPersistStorage _persistStorage;

        public UiMainSettingsProviderJson(string userId)
        {
            _userId = userId;
            // The storage is resolved once, at construction. It is null when no IPersistService is
            // available, and every method checks for that.
            _persistStorage = VSAManagmentRestProvider.Platform.Services.GetService<IPersistService>()?.Storage;
        }

        /// <summary>
        /// Получить настройки UI.
        /// </summary>
        /// <returns>Объект.</returns>
        public override DtoUiMainSettings GetObject()
        {
            // Without storage, null is returned instead of defaults, so callers must handle null.
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            var dataContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());
            // Если для данного пользователя настройки не сохранялись, то возвращаем настройки по умолчанию
            if (dataContainer == null)
            {
                // The defaults are also saved, so the next read finds a container and takes the
                // deserialization path.
                var defaultObj = GetDefaultObject();
                dataContainer = new DtoVSADataContainer(GetUid(), ObjectToJson(defaultObj));
                _persistStorage?.SaveObject(dataContainer);
                return defaultObj;
            }

            // Если объект сохранен в хранилище, то отдаем дату из хранилища.
            return JsonToObject(dataContainer.Data);
        }

        /// <summary>
        /// Метод сохранения объекта.
        /// </summary>
        /// <param name="uiMainSetings">Сохраняемый объект.</param>
        public override void SetObject(DtoUiMainSettings uiMainSetings)
        {
            // Сохраняем DataContainerName как GetUid
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(uiMainSetings)));
        }

        /// <summary>
        /// Метод удаления объекта.
        /// </summary>
        /// <param name="obj">Удаляемый объект.</param>
        public override void RemoveObject(DtoUiMainSettings obj)
        {
            // Deletion is by key only, so the obj argument does not choose which record is
            // removed.
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        protected override string GetUid()
        {
            // The user id suffix keeps users' settings apart inside the same storage.
            return base.GetUid() + _userId;
        }

        /// <summary>
        /// Метод получения объекта по умолчанию.
        /// </summary>
        /// <returns>Объект.</returns>
        protected override DtoUiMainSettings GetDefaultObject()
        {
            // Converts the creator's model with Language and Theme cast to int, the same mapping
            // as ConvertFromModel in the strategy class.
            var model = new UiMainSettingsCreator(_userId).Create();
            return new DtoUiMainSettings()
            {
                DemoMode = model.DemoMode,
                Id = model.Id,
                Language = (int)model.Language,
                Sidebar = model.Sidebar,
                Theme = (int)model.Theme
            };
        }

        /// <summary>
        /// Преобразовать объект в JSON.
        /// </summary>
        /// <param name="dtoUiMainSettings">Объект пользовательских настроек.</param>
        /// <returns>JSON.</returns>
        private string ObjectToJson(DtoUiMainSettings dtoUiMainSettings)
        {
            try
            {
                // A null object becomes null data in the container, which a later read returns as
                // null.
                if (dtoUiMainSettings == null)
                    return null;

                return JsonSerializationHelper.ToJsonNew(dtoUiMainSettings);
            }
            catch (Exception e)
            {
                _logger.Error($"{nameof(UiMainSettingsProvider)}:{nameof(ObjectToJson)} method failed. Error message: {e.Message}");
                _logger.Debug("StackTrace: " + e.StackTrace);
                // After logging, the exception is rethrown, so SetObject and a first-time
                // GetObject propagate serialization failures.
                throw;

            }
        }

        /// <summary>
        /// Преобразовать JSON в объект.
        /// </summary>
        /// <param name="data">JSON.</param>
        /// <returns>Объект настроек UI.</returns>
        private DtoUiMainSettings JsonToObject(string data)
        {
            // Empty or null stored data returns null, not the defaults.
            if (string.IsNullOrEmpty(data))
                return null;

            try
            {
                var dtoSettings = JsonSerializationHelper.FromJsonNew<DtoUiMainSettings>(data);
                return dtoSettings;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message ?? "");
                _logger.Debug("Stack Trace: " + e.StackTrace);
                // Unreadable JSON falls back to fresh defaults. The stored data is not rewritten,
                // so every read repeats this fallback until SetObject replaces it.
                return GetDefaultObject();
            }
        }
    }
}
