using LanroLia.Library.Utils.Exceptions;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement;

/// <summary>
/// Основное исключение менеджера
/// </summary>
internal class FileShareManagerException : ErrorStateException<DtoFileShareFinal>
{
    /// <summary>
    /// Создает исключение с данным кодом ошибки
    /// </summary>
    /// <param name="code">код ошибки</param>
    public FileShareManagerException(DtoFileShareFinal code) : base(code)
    {
    }

    /// <summary>
    /// Создает исключение с данным кодом ошибки и данным сообщением об ошибке
    /// </summary>
    /// <param name="code">код ошибки</param>
    /// <param name="msg">сообщение об ошибке</param>
    public FileShareManagerException(DtoFileShareFinal code, string msg) : base(code, msg)
    {
    }
}
