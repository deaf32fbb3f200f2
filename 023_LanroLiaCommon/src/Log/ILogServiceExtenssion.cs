using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Common.Log;

/// <summary>
/// Contract for packing log archives into a zip file that can be handed on.
/// </summary>
public interface ILogServiceExtenssion
{
    /// <summary>
    /// Команда для компиляции архивных файлов из логов в zip-файл для его дальнейшей передачи в личный кабинет.
    /// Параметры принимаемые командой передаются через DtoCommandParameters.Parameters.
    /// </summary>
    /// <param name="parameters"><see cref="DtoSaveZipLogsSettings"/></param>
    /// <returns>Путь к zip-файлу с логами. [{"Logs", content}]</returns>
    [Obsolete("Will be deleted.")]
    CommandResponse ZipAndSaveLogs(DtoSaveZipLogsSettings parameters, ICommandExecutionContext context);

    /// <summary>
    /// Команда для компиляции архивных файлов из логов в zip-файл для его дальнейшей передачи в личный кабинет.
    /// </summary>
    /// <param name="parameters"><see cref="DtoSaveZipLogsSettings"/></param>
    /// <returns><see cref="DtoOperationResult"/>В Value содержится путь к zip-файлу с логами.</returns>
    DtoOperationResult ZipAndSaveLogsInternal(DtoSaveZipLogsSettings parameters, ICommandExecutionContext context);
}
