using LanroLia.DTO;

namespace LanroLia.Common.Command
{
    /// <summary>
    /// A named command with its data and parameters, as the command executors run it.
    /// </summary>
    public interface ICommand
    {
        string Name { get; }
        DtoBase Data { get; }
        ICommandParameters Parameters { get; }
    }
}
