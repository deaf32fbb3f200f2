namespace LanroLia.Storage.Management.DataProviders.PoolProvider.Interfaces;

/// <summary>
/// Generic interface for command that does not return data
/// </summary>
public interface ICommandWithoutResult : ICommandBase
{
    /// <summary>
    /// Runs the command for its side effects only.
    /// </summary>
    Task ExecuteAsync();
}
