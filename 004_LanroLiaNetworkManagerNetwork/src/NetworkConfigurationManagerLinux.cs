/*
 * Builds Linux adapter information from the devices Nmcli lists, adding link details from Ethtool
 * and speed, MAC address and fallback values from the .NET NetworkInterface list, and applies
 * setting changes through NmcliDevice calls. Both adapter getters funnel each device through
 * CreateAdapter, which finds the matching NetworkInterface by name and hands all three sources to
 * FillAdapterInfo. UpdateNetworkAdapterSettings checks its input, strips settings that do not
 * apply when disabling, then changes state, autoconnect, name, IPv4 and MTU in that fixed order.
 * Host name reads and writes pass straight to Nmcli.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using LanroLia.NetworkManager.Network.Utils;

namespace LanroLia.NetworkManager.Network
{
    sealed class NetworkConfigurationManagerLinux : INetworkConfigurationManager
    {
        public string GetHostName()
        {
            return Nmcli.GetHostName();
        }

        public void SetHostName(string hostName)
        {
            Nmcli.SetHostName(hostName);
        }

        public List<NetworkAdapterInfo> GetNetworkAdapters()
        {
            var netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // The capacity is only a guess from the interface count; the list ends up with one
            // entry per Nmcli device, whether or not a matching interface exists.
            var adapters = new List<NetworkAdapterInfo>(netInterfaces.Length);
            foreach (var nmcliDevice in Nmcli.GetDevices())
            {
                var adapter = CreateAdapter(nmcliDevice, netInterfaces);
                adapters.Add(adapter);
            }
            return adapters;
        }

        public NetworkAdapterInfo GetNetworkAdapter(string adapterId)
        {
            // The id is checked before any Nmcli call, so null or empty input fails fast with
            // ArgumentException.
            if (string.IsNullOrEmpty(adapterId))
                throw new ArgumentException("Network adapter id is null or empty.", nameof(adapterId));

            var nmcliDevice = Nmcli.GetDevice(adapterId);
            var netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            return CreateAdapter(nmcliDevice, netInterfaces);
        }

        public void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings adapterSettings)
        {
            var settings = adapterSettings;

            if (string.IsNullOrEmpty(adapterId))
                throw new ArgumentException("Network adapter id is null or empty.", nameof(adapterId));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            var device = Nmcli.GetDevice(adapterId);

            // When IsEnabled is false, Name and IPv4Settings are dropped here, so disabling an
            // adapter never renames it or changes its addressing.
            settings = ChangeDisabledNetworkAdapterSettings(settings);

            if (settings.IsEnabled.HasValue)
            {
                // Only when disabling is autoconnect set before the state change. For example,
                // IsEnabled=false and Autoconnect=false calls SetAutoconnect(false), then
                // SetState(false), then SetAutoconnect(false) again at the step below.
                if (settings.Autoconnect.HasValue)
                {
                    if (!settings.IsEnabled.Value)
                        device.SetAutoconnect(settings.Autoconnect.Value);
                }

                device.SetState(settings.IsEnabled.Value);
                // The device is read again after its state changes, so the IPv4 and MTU steps act
                // on a freshly read device rather than on the one read before the change.
                if (settings.IPv4Settings != null || settings.Mtu != null)
                    device = Nmcli.GetDevice(adapterId);
            }

            if (settings.Autoconnect.HasValue)
                device.SetAutoconnect(settings.Autoconnect.Value);

            if (!string.IsNullOrEmpty(settings.Name))
            {
                device.Name = settings.Name;
                device.Reload();
            }
            // IPv4 settings whose IsDhcpEnabled is null are skipped entirely, even if they carry
            // other values.
            if (settings.IPv4Settings?.IsDhcpEnabled != null)
            {
                device.SetIPv4Dhcp(settings.IPv4Settings);
                device.Reload();
            }
            if (settings.Mtu.HasValue)
            {
                device.SetMtu(settings.Mtu.Value);
                device.Reload();
            }
        }

        private NetworkAdapterSettings ChangeDisabledNetworkAdapterSettings(NetworkAdapterSettings settings)
        {
            // A null or true IsEnabled returns the caller's own object unchanged; only an explicit
            // false builds a reduced copy.
            if (settings.IsEnabled != false) return settings;

            return new NetworkAdapterSettings
            {
                IsEnabled = settings.IsEnabled,
                Autoconnect = settings.Autoconnect,
                Mtu = settings.Mtu
            };
        }

        /// <summary>
        /// Ethtool is queried once per device, and the NetworkInterface is matched when its Id or
        /// Name equals the Nmcli device name; no match leaves netInterface null, which
        /// FillAdapterInfo handles.
        /// </summary>
        static NetworkAdapterInfo CreateAdapter(NmcliDevice nmcliDevice, NetworkInterface[] networkInterfaces)
        {
            var ethtoolDevice = Ethtool.GetDevice(nmcliDevice.Name);
            var netInterface = networkInterfaces.FirstOrDefault(i => i.Id == nmcliDevice.Name || i.Name == nmcliDevice.Name);

            var adapter = new NetworkAdapterInfo();
            FillAdapterInfo(adapter, nmcliDevice, ethtoolDevice, netInterface);
            return adapter;
        }

        static void FillAdapterInfo(NetworkAdapterInfo adapter, NmcliDevice nmcliDevice, EthtoolDevice ethtoolDevice, NetworkInterface netInterface)
        {
            adapter.Id = nmcliDevice.Name;
            adapter.Name = nmcliDevice.Name;
            adapter.Description = nmcliDevice.Description;
            adapter.Mtu = nmcliDevice.Mtu;
            adapter.Autoconnect = nmcliDevice.Autoconnect;

            adapter.IPv4Properties = new IPv4AdapterProperties
            {
                UnicastAddresses = nmcliDevice.GetUnicastAddresses(),
                GatewayAddresses = nmcliDevice.GetGatewayAddresses(),
                DnsAddresses = nmcliDevice.GetDnsAddresses()
            };

            // Connection methods other than Auto and Manual leave IsDhcpEnabled unset.
            switch (nmcliDevice.Connection.Method)
            {
                case NmcliConnectionMethod.Auto:
                    adapter.IPv4Properties.IsDhcpEnabled = true;
                    break;

                case NmcliConnectionMethod.Manual:
                    adapter.IPv4Properties.IsDhcpEnabled = false;
                    break;
            }

            // Device states not listed here leave Status unset rather than forcing Up or Down.
            switch (nmcliDevice.State)
            {
                case NmcliDeviceState.Unavailable:
                case NmcliDeviceState.Disconnected:
                case NmcliDeviceState.Failed:
                    adapter.Status = NetworkAdapterStatus.Down;
                    break;

                case NmcliDeviceState.Activated:
                    adapter.Status = NetworkAdapterStatus.Up;
                    break;
            }

            adapter.AdvancedProperties = new AdvancedAdapterProperties
            {
                Port = ethtoolDevice.Port,
                DuplexMode = ethtoolDevice.DuplexMode,
                SupportedLinkModes = ethtoolDevice.SupportedLinkModes,
                AdvertisedLinkModes = ethtoolDevice.AdvertisedLinkModes
            };

            // Without a matching interface, Speed and PhysicalAddress stay unset, and Mtu and
            // Description keep whatever Nmcli gave.
            if (netInterface != null)
            {
                adapter.Speed = netInterface.Speed;
                adapter.PhysicalAddress = netInterface.GetPhysicalAddress();
                // The Nmcli MTU wins; the interface's IPv4 MTU is used only when Nmcli gave none.
                if (adapter.Mtu == null)
                    adapter.Mtu = netInterface.GetIPProperties().GetIPv4Properties().Mtu;

                if (string.IsNullOrEmpty(adapter.Description))
                    adapter.Description = netInterface.Description;
            }
        }
    }
}
