/*
 * Contract for reading the appliance's network settings, applying new ones, and sharing a folder
 * with credentials.
 */
using LanroLia.Common.Appliance;

namespace LanroLia.Core.Appliance.Network
{
    internal interface INetworkConfiguration
    {
        NetworkSettings ApplianceSettings { get; }

        void Update(NetworkSettings networkSettings);

        void ShareFolder(string shareName, string folderPath, string username, string password);
    }

}
