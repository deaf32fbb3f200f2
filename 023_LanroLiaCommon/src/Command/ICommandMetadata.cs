using System.Collections.Generic;
using LanroLia.Common.DTO;

namespace LanroLia.Common.Command
{
    /// <summary>
    /// Who runs a command and the named values that go with it.
    /// </summary>
    public interface ICommandMetadata
    {
        string Uid { get; }

        CallerId CallerID { get; }

        string CallerName { get; }

        string CallerRole { get; }

        string CallerHost { get; }

        bool ReturnReference { get; }

        IReadOnlyDictionary<string, string> MetadataCollection { get; }

        /// <summary>
        /// False when the key is already present.
        /// </summary>
        bool TryAddData(string key, string value);

        /// <summary>
        /// False when the key is not present.
        /// </summary>
        bool TryChangeData(string key, string value);

        bool TryGetData(string key, out string value);

        DtoCommandMetadata GetDto();
    }
}
