namespace AccountProvider
{
    /// <summary>
    /// Credentials passed to Authenticate; SSOData is null for password login.
    /// </summary>
    public interface IAuthenticationData
    {
        /// <summary>
        /// Имя пользователя
        /// </summary>
        string Username { get; }
        
        /// <summary>
        /// Полученный пароль
        /// </summary>
        string Password { get; }
        
        /// <summary>
        /// Система происхождения
        /// </summary>
        string OriginSystem { get; }

        /// <summary>
        /// Данные для входа с SSO
        /// </summary>
        ISingleSignOnData? SSOData { get; }
    }
}
