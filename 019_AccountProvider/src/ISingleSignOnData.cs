/*
 * Exposes single sign-on login data as a read-only string-to-string dictionary.
 */
using System.Collections.Generic;

namespace AccountProvider
{
    public interface ISingleSignOnData
    {
        IReadOnlyDictionary<string, string> LoginData { get; }
    }
}
