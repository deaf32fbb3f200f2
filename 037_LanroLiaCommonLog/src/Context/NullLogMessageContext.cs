using System.Diagnostics;

namespace LanroLia.Common.Log.Context;

/// <summary>
/// Shared no-op context returned when logging is off. Every Bind call returns this same instance,
/// and Log writes nothing.
/// </summary>
[DebuggerStepThrough]
internal sealed class NullLogMessageContext : ILogMessageContext
{
    public static NullLogMessageContext Default { get; } = new NullLogMessageContext();

    public bool IsEnabled => false;

    private NullLogMessageContext() { }

    public ILogMessageContext Bind(string name, object value)
    {
        return this;
    }

    public ILogMessageContext BindSensitive(string name, string value)
    {
        return this;
    }

    public ILogMessageContext BindAsJson(object value)
    {
        return this;
    }

    public ILogMessageContext BindAsJson(string name, object value)
    {
        return this;
    }

    public void Log() { }

    public ILogMessageContext Log(string message)
    {
        return this;
    }
}
