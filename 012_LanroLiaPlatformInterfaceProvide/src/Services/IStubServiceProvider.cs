/*
 * Contract for resetting the stub service, which reports the outcome as a StubResetResponseModel.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
  public interface IStubServiceProvider
  {
    StubResetResponseModel ResetStub();
  }
}
