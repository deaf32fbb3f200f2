using System;
using AccountProvider.Models;
using UserManagement.DTO;

namespace AccountProvider
{
    /// <summary>
    /// Управляет пользователем
    /// </summary>
    public interface IAccountController<out TUser>
    {
        /// <summary>
        /// Выполняет аутентификацию пользователя.
        /// *! В случае обращения к ресурсам сторонних систем может привести к блокировке потока
        /// </summary>
        UserAuthenticationContext Authenticate(IAuthenticationData authenticationData);

        /// <summary>
        /// Меняет пароль указанному пользователю
        /// </summary>
        void ChangePassword(IUserIdentity user, string oldPassword, string newPassword);

        /// <summary>
        /// Заменяет пароль без проверки старого
        /// </summary>
        /// <param name="user">Пользователь</param>
        /// <param name="newPassword">Новый пароль</param>
        [Obsolete]
        void ChangePassword(IUserIdentity user, string newPassword);

        /// <summary>
        /// Изменяет имя пользователю
        /// </summary>
        void ChangeUsername(IUserIdentity user, string newName, string password);

        /// <summary>
        /// Изменяет адрес электронной почты пользователю
        /// </summary>
        void ChangeEmail(IUserIdentity user, string newEmail);

        /// <summary>
        /// Изменяет полное имя пользователю
        /// </summary>
        void ChangeFullName(IUserIdentity user, string newFullName);

        /// <summary>
        /// Создает пользователя
        /// </summary>
        TUser CreateUser(UserCreationContext creationContext);

        /// <summary>
        /// Удаляет пользователя
        /// </summary>
        bool RemoveUser(IUserIdentity user);

        /// <summary>
        /// Срабатывает после добавления пользователя
        /// </summary>
        event Action<UserAddedEventArgs> UserAdded;

        /// <summary>
        /// Срабатывает после изменения пользователя
        /// </summary>
        event Action<UserChangedArgs<IUserIdentity>> UserChanged;

        /// <summary>
        /// Срабатывает после удаления пользователя
        /// </summary>
        event Action<UserRemovedEventArgs> UserRemoved;
    }
}
