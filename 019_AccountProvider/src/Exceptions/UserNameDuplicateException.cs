/*
 * Exception signalling a duplicate user name, with an optional wrapped exception that caused it.
 */
using System;

namespace AccountProvider.Exceptions
{
    public class UserNameDuplicateException : Exception
    {
        /// <summary>
        /// Keeps the triggering exception as InnerException.
        /// </summary>
        public UserNameDuplicateException(string message, Exception innerException) : base(message, innerException)
        {
        }


        public UserNameDuplicateException(string message) : base(message)
        {
        }
    }
}
