/*
 * Builds a user's UI access view settings from a UserUserUiSettingsProvider, so that a failure
 * during construction is logged instead of thrown. Only the provider is kept from the constructor
 * arguments. Create makes a new UserAccessViewSettings on each call.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services.Implementations;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Creators
{
    /// <summary>
    /// Класс создает прав доступа к модулям и разделам UI.
    /// </summary>
    public class UserAccessViewSettingsCreator
    {
        private readonly UserUserUiSettingsProvider _userUserUiSettingsProvider;
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public UserAccessViewSettingsCreator(UserUserUiSettingsProvider settingsProvider, string userId)
        {
            _userUserUiSettingsProvider = settingsProvider;
        }

        /// <summary>
        /// Создание объекта прав доступа на основе хранимых в БД данных.
        /// </summary>
        /// <returns></returns>
        public UserAccessViewSettings Create()
        {
            UserAccessViewSettings userAccessViewSettings = null;

            try
            {
                // The whole provider is handed to the settings constructor, which reads what it
                // needs from it.
                userAccessViewSettings = new UserAccessViewSettings(_userUserUiSettingsProvider);
            }

            catch (Exception e)
            {
                // The message goes to Error and the stack trace to Debug. Create then returns
                // null, so callers must handle a null result.
                _logger.Error(e.Message ?? "");
                _logger.Debug(e.StackTrace);
            }

            return userAccessViewSettings;
        }
    }
}
