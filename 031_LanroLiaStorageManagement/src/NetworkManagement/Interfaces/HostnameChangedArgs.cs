using System;

namespace LanroLia.Storage.Management.NetworkManagement.Interfaces
{
    public class HostnameChangedArgs : EventArgs
    {
    }
}
