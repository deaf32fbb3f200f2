using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    /// <summary>
    /// Names the service interface a data service class implements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceImplementationAttribute : Attribute
    {
        public ServiceImplementationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }
}
