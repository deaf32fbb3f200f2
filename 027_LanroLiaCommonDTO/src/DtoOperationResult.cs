using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// The result of a plugin command: <see cref="DtoOperationResultBase{TUid}"/> keyed by a string.
/// </summary>
[Serializable]
[DataContract]
public class DtoOperationResult : DtoOperationResultBase<string>
{
    public DtoOperationResult()
    {}

    public DtoOperationResult(bool resIsOK, string resTxt, bool refValue = true, bool outputInLogs = true, bool isOnlineFault = false)
        : base(resIsOK, resTxt, refValue, outputInLogs)
    {
        IsOnlineFault = isOnlineFault;
    }

    public DtoOperationResult(string message, DtoBase<string> value, bool reportFullPercents = true)
        : base(message, value, reportFullPercents)
    {}

    public DtoOperationResult(int statusCode, string message, DtoBase<string> value, bool reportFullPercents = true)
        : base(statusCode, message, value, reportFullPercents)
    {}

    public DtoOperationResult(bool successfully, string message, string detailedMessage, bool returnReference = true, bool reportFullPercents = true, bool consoleLaunched = false, bool localize = false)
        : base(successfully, message, detailedMessage, returnReference, reportFullPercents)
    {
        ConsoleLaunched = consoleLaunched;
        Localize = localize;
    }

    public DtoOperationResult(bool successfully, string message, DtoBase<string> value, bool returnReference = true, bool reportFullPercents = true)
        : base(successfully, message, value, returnReference, reportFullPercents)
    {}

    public DtoOperationResult(bool success, string message, DtoBase payload, bool showInfo, bool onlyToast)
        : base(success, message, payload)
    {
        ShowInfo = showInfo;
        OnlyToast = onlyToast;
    }

    /// <summary>The fault came from a running (online) operation.</summary>
    public bool IsOnlineFault { get; }

    /// <summary>The failed step was launched in a console (shell).</summary>
    public bool ConsoleLaunched { get; }

    /// <summary>The message is to be localized.</summary>
    public bool Localize { get; }

    /// <summary>The message is shown to the user also on success.</summary>
    public bool ShowInfo { get; }

    /// <summary>The message is shown only as a toast.</summary>
    public bool OnlyToast { get; }

    protected DtoOperationResult(SerializationInfo info, StreamingContext context) : base(info, context)
    {}

    //-----------------static methods-----------------//
    public new static DtoOperationResult Complete(string message = null)
    {
        return new DtoOperationResult(true, message);
    }

    public new static DtoOperationResult Completed(DtoBase<string> value = null, bool returnReferenceData = true)
    {
        return new DtoOperationResult(true, null, value, returnReferenceData);
    }

    /// <summary>
    /// A DTO value is kept as it is; any other class is wrapped in a <see cref="DtoContainerBase{T, TUid}"/>.
    /// </summary>
    public new static DtoOperationResult Complete<T>(string message, T value) where T : class, new()
    {
        if (value is DtoBase<string> dtoValue)
        {
            return new DtoOperationResult(null, dtoValue);
        }

        return new DtoOperationResult(message, new DtoContainerBase<T, string>(value));
    }

    public new static DtoOperationResult Complete<T>(T value) where T : class, new()
    {
        return Complete<T>(null, value);
    }

    public new static DtoOperationResult Failed(Exception ex)
    {
        return new DtoOperationResult(false, ex?.Message ?? "");
    }

    public new static DtoOperationResult Failed(string ex)
    {
        return new DtoOperationResult(false, ex ?? "");
    }
}
