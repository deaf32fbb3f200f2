/*
 * Exception signalling that a user lacks permission; it carries only a message.
 */
using System;

namespace AccountProvider.Exceptions
{
    public class UserPermissionDeniedException : Exception
    {
        public UserPermissionDeniedException(string message) : base(message)
        {
        }
    }
}
