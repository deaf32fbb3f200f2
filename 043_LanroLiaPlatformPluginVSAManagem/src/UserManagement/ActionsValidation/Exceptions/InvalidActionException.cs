using System;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation.Exceptions
{
    /// <summary>
    /// A user or group action the validation refuses; the message says why.
    /// </summary>
    public class InvalidActionException : Exception
    {
        public InvalidActionException(string message) : base(message)
        {
        }
    }
}
