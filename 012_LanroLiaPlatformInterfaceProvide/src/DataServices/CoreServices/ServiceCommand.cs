/*
 * Immutable command object that carries a command name, an optional DTO payload and its
 * parameters; the values are fixed in the constructor and exposed through read-only properties to
 * whatever executes the command.
 */
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Services;
using LanroLia.Common.Task;
using System.Security.Claims;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.CoreServices
{
    class ServiceCommand : ICommand
    {
        public string Name { get; private set; }
        public LanroLia.DTO.DtoBase Data { get; private set; }
        public ICommandParameters Parameters { get; private set; }

        public ServiceCommand(string name, LanroLia.DTO.DtoBase data, ICommandParameters parameters)
        {
            Name = name;
            Data = data;
            Parameters = parameters;
        }
    }
}
