/*
 * Two parameterless exception types whose distinct types let a catch block tell denied permission
 * apart from wrong credentials.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException() { }
    }

    public class WrongCredentialsException : Exception
    {
        public WrongCredentialsException() { }
    }
}
