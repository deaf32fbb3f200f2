/*
 * Exception type that carries only a message, for plugin-specific errors.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin;

public class VCenterPluginException : Exception
{
    public VCenterPluginException(string message) : base(message)
    {
    }
}
