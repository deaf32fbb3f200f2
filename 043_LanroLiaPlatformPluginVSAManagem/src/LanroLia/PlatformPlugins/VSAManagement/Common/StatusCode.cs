/*
 * Serializable integer status codes where zero is Success and nonzero values report failure.
 */
using System;

namespace LanroLia.PlatformPlugins.VSAManagement.Common
{
    [Serializable]
    public enum StatusCode : int
    {
        Success = 0,
        Failed = 1,
        InvalidParameters = 2
    }
}
