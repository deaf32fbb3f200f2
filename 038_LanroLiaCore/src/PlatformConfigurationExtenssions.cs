/*
 * Adds extension methods to PlatformConfiguration that split its BindedComponents types by
 * interface: one returns the types assignable to IPlatformPlugin, the other the types assignable
 * to IInterfaceProvider.
 */
using LanroLia.Common.ComponentModel.InterfaceProvider;
using LanroLia.Common.ComponentModel.Plugin;

using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Core
{
    internal static class PlatformConfigurationExtenssions
    {
        internal static IEnumerable<Type> GetBindedPlugins(this PlatformConfiguration cfg)
        {
            // ToList runs the filter once at call time, so later changes to BindedComponents do
            // not show up in the returned list. A type implementing both interfaces appears in
            // both results.
            return cfg.BindedComponents
                .Where(cmp => typeof(IPlatformPlugin).IsAssignableFrom(cmp))
                .ToList();
        }

        internal static IEnumerable<Type> GetBindedInterfaceProviders(this PlatformConfiguration cfg)
        {
            return cfg.BindedComponents
                .Where(cmp => typeof(IInterfaceProvider).IsAssignableFrom(cmp))
                .ToList();
        }
    }
}
