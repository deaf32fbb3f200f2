namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    /// <summary>
    /// Представляет параметры аутентификации, используемые для подключения к компьютеру в указанном домене с помощью заданных учетных данных.
    /// </summary>
    public class DtoAuthenticationSettings : LanroLia.DTO.DtoBase
    {
        /// <summary>
        /// Логин для учетной записи.
        /// </summary>
        public string Login;
        /// <summary>
        /// Пароль от учетной записи.
        /// </summary>
        public string Password;
        /// <summary>
        /// Имя домена.
        /// </summary>
        public string Domain;
    }
}
