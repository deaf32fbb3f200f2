/*
 * Declares SPDK environment setup steps: multinode and local preparation, opening the HA
 * communication ports or single ports, closing ports and initializing the SPDK service.
 */
using LanroLia.Common.Command;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    interface ISpdkEnvironmentConfigurator
    {   
        Task PrepareMultinodeEnvironmentAsync(string partnerNodeId, ICommandContext context);

        Task PrepareLocalEnvironmentAsync();

        void OpenMiverelHaCommunicationPorts();

        void OpenPort(int port);

        void ClosePort(int port);

        Task InitializeSpdkServiceAsync();
    }
}
