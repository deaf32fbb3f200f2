/*
 * Adapts a delegate to IProgress<T>; each Report calls the handler directly on the reporting
 * thread.
 */
namespace LanroLia.Utils;

internal class ProgressReporterInternal<T> : IProgress<T>
{
    private readonly Action<T> _handler;

    public ProgressReporterInternal(Action<T> handler)
    {
        _handler = handler;
    }
    
    void IProgress<T>.Report(T value)
    {
        _handler(value);
    }
}
