using System;
using LanroLia.Common.Configuration;

namespace LanroLia.Core
{
    /// <summary>
    /// Starts the platform for an application and returns one of the <see cref="PlatformExitCodes"/>.
    /// </summary>
    public interface IPlatformRunner
    {
        int Run(string appName, string[] args, Action<IPlatformConfiguration> runAction);
    }
}
