/*
 * Declares a call that returns an installation file as an ASP.NET Core file stream result.
 */
using Microsoft.AspNetCore.Mvc;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IInstallationFileProvider
    {
        FileStreamResult GetMiverelInstallationFile();
    }
}
