/*
 * Records a configuration item's type together with either a ready-made instance or a factory that
 * builds one from the configuration.
 */
using System;

namespace LanroLia.Common.Configuration
{
    public class PlatformConfigurationItemDescriptor
    {
        public Type ItemType { get; private set; }
        public object Instance { get; private set; }
        public Func<IPlatformConfiguration, object> ImplementationFactory { get;  }

        /// <summary>
        /// Leaves ImplementationFactory null, so readers must check which of the two members is
        /// set.
        /// </summary>
        public PlatformConfigurationItemDescriptor(Type itemType, object instance)
        {
            this.ItemType = itemType;   
            this.Instance = instance;
        }

        public PlatformConfigurationItemDescriptor(Type itemType, Func<IPlatformConfiguration, object> factory)
        {
            this.ItemType = itemType;
            this.ImplementationFactory = factory;
        }
    }
}
