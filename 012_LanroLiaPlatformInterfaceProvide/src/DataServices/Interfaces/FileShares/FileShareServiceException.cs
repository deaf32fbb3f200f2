using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.FileShares
{
    /// <summary>
    /// A failed file share call, with the HTTP status code the controller answers with.
    /// </summary>
    public class FileShareServiceException : Exception
    {
        public FileShareServiceException(int state, string message) : base(message)
        {
            State = state;
        }

        public int State { get; }
    }
}
