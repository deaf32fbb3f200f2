using System.Collections.Generic;
using UserManagement.DTO;

namespace AccountProvider
{
    /// <summary>
    /// Возвращает пользователей и даёт возможность и модифицировать пользователя
    /// </summary>
    public interface IUserDataProvider<out T> where T : IUserIdentity
    {
        /// <summary>
        /// Получает пользователя по имени и происхождению
        /// </summary>
        T GetUser(string userName, string originSystem);

        /// <summary>
        /// Получает пользователя из другой системы
        /// </summary>
        T GetUser(IUserIdentity user);

        /// <summary>
        /// Получает всех пользователей
        /// </summary>
        IEnumerable<T> GetUsers();
    }
}
