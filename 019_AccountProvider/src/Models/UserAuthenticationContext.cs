/*
 * Holds an authentication result: a success flag, the user that was found and an error message.
 */
namespace AccountProvider.Models
{
    public class UserAuthenticationContext
    {
        public bool Successfully { get; }

        public string ErrorMessage { get; }
        
        public User? User { get; }
      
        public UserAuthenticationContext(bool successfully, User? user, string errorMessage)
        {
            Successfully = successfully;
            User = user;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Failure shorthand: Successfully is false and User is null.
        /// </summary>
        public UserAuthenticationContext(string errorMessage) : this(false, null, errorMessage)
        {
        }
        
        /// <summary>
        /// Success shorthand: ErrorMessage is empty, not null.
        /// </summary>
        public UserAuthenticationContext(User user) : this(true, user, string.Empty)
        {
        }

        /// <summary>
        /// The base version returns default(T), which is null for reference types; subclasses may
        /// override it to expose extra data.
        /// </summary>
        public virtual T? GetExternalData<T>() => default(T);
    }
}
