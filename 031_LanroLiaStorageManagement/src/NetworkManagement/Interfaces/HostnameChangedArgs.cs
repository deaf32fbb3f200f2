/*
 * Event data carrying a host name, empty unless set.
 */
using System;

namespace LanroLia.Storage.Management.NetworkManagement.Interfaces
{
    public class HostnameChangedArgs : EventArgs
    {
        public string Hostname { get; set; } = string.Empty;
    }
}
