namespace LanroLia.Storage.Management.DataProviders.PoolProvider.Interfaces;

/// <summary>
/// Generic interface for command that return data
/// </summary>
public interface ICommandWithResult<TResult> : ICommandBase
{
    /// <summary>
    /// Runs the command and returns its result.
    /// </summary>
    Task<TResult> ExecuteAsync();
}
