using LanroLia.Common.Configuration;
using LanroLia.Common.Storage;

namespace LanroLia.Common.Services;

/// <summary>
/// The platform's persistent storage.
/// </summary>
public interface IPersistService : IPlatformService
{
    IPersistStorage Storage { get; }
}
