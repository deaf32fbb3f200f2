/*
 * Declares reading and changing Spdk settings and preparing the Spdk environment; the last two
 * return asynchronous results.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Spdk;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;

public interface ISpdkService
{
    SpdkSettings GetSettings();

    AsyncOperationResult ChangeSettings(SpdkSettings settings);

    AsyncOperationResult PrepareSpdkEnvironment();
}
