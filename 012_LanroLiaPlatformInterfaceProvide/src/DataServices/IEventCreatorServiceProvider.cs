/*
 * Contract for creating an event from its parameters, reporting success as a boolean.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IEventCreatorServiceProvider
    {
        bool CreateEvent(EventCreateParams eventCreateParams);
    }
}
