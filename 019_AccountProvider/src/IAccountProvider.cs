using UserManagement.DTO;

namespace AccountProvider
{
    /// <summary>
    /// Возвращает пользователей и даёт возможность и модифицировать пользователя
    /// </summary>
    public interface IAccountProvider<out TUser> : IUserDataProvider<TUser>, IAccountController<TUser> where TUser : IUserIdentity
    {
        /// <summary>
        /// Задает имя провайдера учетных записей
        /// </summary>
        public string OriginName { get; }
    }
}
