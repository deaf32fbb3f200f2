using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// The outcome of an account operation: a status, a message and named results (such as the user token).
/// </summary>
[DataContract]
public class DtoStatus : DtoBase
{
    /// <summary>
    /// Result key of the token given to <see cref="Successed"/>.
    /// </summary>
    public const string TokenKey = "token";

    private readonly Dictionary<string, object> _results = new Dictionary<string, object>();

    [DataMember]
    public EStatus EStatus { get; set; }

    [DataMember]
    public string Message { get; set; }

    public Exception ExceptionValue { get; set; }

    public bool IsSuccess => EStatus == EStatus.SUCCESS;

    public static DtoStatus Successed(string token = null)
    {
        var status = new DtoStatus { EStatus = EStatus.SUCCESS };
        return token == null ? status : status.AddResult(TokenKey, token);
    }

    public static DtoStatus InvalidParameter(string message, Exception exception = null)
    {
        return new DtoStatus { EStatus = EStatus.InvalidArgument, Message = message, ExceptionValue = exception };
    }

    public static DtoStatus GeneralError(string message, Exception exception = null)
    {
        return new DtoStatus { EStatus = EStatus.ERROR, Message = message, ExceptionValue = exception };
    }

    /// <summary>
    /// Sets the named result and returns this status.
    /// </summary>
    public DtoStatus AddResult(string key, object value)
    {
        _results[key] = value;
        return this;
    }

    /// <summary>
    /// The result under the key; with a null key the first result of type T. Null when there is none.
    /// </summary>
    public T GetResult<T>(string key) where T : class
    {
        if (key == null)
        {
            return _results.Values.OfType<T>().FirstOrDefault();
        }

        return _results.TryGetValue(key, out var value) ? value as T : null;
    }
}
