using LanroLia.Common.Configuration;
using LanroLia.Common.Security;
using LanroLia.Common.Task;

namespace LanroLia.Common
{
    /// <summary>
    /// The running platform as its components see it.
    /// </summary>
    public interface IPlatform
    {
        IPlatformServiceProvider Services { get; }

        IPlatformParameters Parameters { get; }

        ITaskManager GetTaskManager();

        ISecurityProvider GetSecurityProvider();
    }
}
