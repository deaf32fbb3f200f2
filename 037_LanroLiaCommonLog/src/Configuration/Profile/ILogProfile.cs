/*
 * Names a logging profile and lists the namespaces it covers.
 */
using System.Collections.Generic;

namespace LanroLia.Common.Log.Configuration.Profile
{
    public interface ILogProfile
    {
        string Name { get; }

        IEnumerable<string> Namespaces { get; }
    }
}
