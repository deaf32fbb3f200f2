using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// Represents the result of an operation, encapsulating success status, message, and details.
/// <para>This class is used to standardize the response format for operations, including success or failure status, associated messages, and additional detailed information.</para>
/// </summary>
[Serializable]
[DataContract]
public class DtoOperationResultBase<TUid> : DtoBase<TUid>, ISerializable
{
    public const string MessageSuccess = "Success";

    /// <summary>
    /// These keys name the entries in the SerializationInfo. Renaming them stops older serialized
    /// data from reading back.
    /// </summary>
    private class ParamsKeys
    {
        public const string StatusCode = "operation_result_status_code";
        public const string Message = "operation_result_message";
    }

    /// <summary>
    /// Gets or sets the status code indicating the result of the operation.
    /// <para>This property is used to represent the status code of the operation result.</para>
    /// </summary>
    public int StatusCode { get; set; }
    /// <summary>
    /// Gets a value indicating whether the operation was successful.
    /// </summary>
    /// <remarks>
    /// This property determines success based on whether the <see cref="StatusCode"/>
    /// is equal to <see cref="OperationStatusCode.Success"/> (0). 
    /// </remarks>
    public bool Successfully => StatusCode == (int)OperationStatusCode.Success;

    /// <summary>
    /// Gets or sets the message describing the operation result.
    /// <para>This property is used to provide a human-readable description of the operation result.</para>
    /// </summary>
    public string? Message { get; set; }
    /// <summary>
    /// Gets or sets the detailed explanation or additional information about the errors or exceptions encountered.
    /// <para>This property is used to provide a detailed explanation of the errors or exceptions encountered during the operation, if applicable.</para>
    /// </summary>
    public string? DetailedMessage { get; set; }

    /// <summary>
    /// Gets the value returned by the operation.
    /// <para>This property is used to represent the value returned by the operation.</para>
    /// </summary>
    public DtoBase<TUid> Value { get; }
    public bool ReturnReference { get; }
    public bool ReportFullPercents { get; }

    public DtoOperationResultBase()
    {}
    
    public DtoOperationResultBase(bool successfully, string message, bool returnReference = true, bool reportFullPercents = true)
    {
        Message = message;
        // A failure always gets status code 10000, so IsSuccess() is false for it, while any code
        // from 0 up to 9999 counts as success there.
        StatusCode = successfully ? (int)OperationStatusCode.Success : 10000;
        Value = null;
        ReturnReference = returnReference;
        ReportFullPercents = reportFullPercents;
    }
    
    /// <summary>
    /// This constructor always reports success. ReturnReference stays false, whereas the bool
    /// constructors default it to true.
    /// </summary>
    public DtoOperationResultBase(string message, DtoBase<TUid>? value, bool reportFullPercents = true)
    {
        Message = message;
        StatusCode = (int)OperationStatusCode.Success;
        Value = value;
        ReportFullPercents = reportFullPercents;
    }
    
    public DtoOperationResultBase(int statusCode, string? message, DtoBase<TUid>? value, bool reportFullPercents = true)
    {
        Message = message;
        StatusCode = statusCode;
        Value = value;
        ReportFullPercents = reportFullPercents;
    }
    
    public DtoOperationResultBase(bool successfully, string? message, string? detailedMessage, bool returnReference = true, bool reportFullPercents = true) : this(successfully, message, returnReference, reportFullPercents)
    {
        DetailedMessage = detailedMessage;
    }

    /// <summary>
    /// ReturnReference is set here after the chained constructor runs, because the int-code
    /// constructor never assigns it.
    /// </summary>
    public DtoOperationResultBase(bool successfully, string? message, DtoBase<TUid>? value, bool returnReference = true, bool reportFullPercents = true) : this(successfully ? (int)OperationStatusCode.Success : 10000, message, value, reportFullPercents)
    {
        ReturnReference = returnReference;
    }

    /// <summary>
    /// This is wider than Successfully, which accepts only OperationStatusCode.Success. A result
    /// built with status code 5 passes IsSuccess() but not Successfully.
    /// </summary>
    public bool IsSuccess() => StatusCode < 10000;

    //-----------------static methods-----------------//
    /// <summary>
    /// This method is used to create a successful operation result with an optional message.
    /// </summary>
    /// <param name="message">The optional message to associate with the operation result.</param>
    public static DtoOperationResultBase<TUid> Complete(string? message = null)
    {
        // This resolves to the bool, string overload, so Value stays null and ReturnReference is
        // true.
        return new DtoOperationResultBase<TUid>(true, message);
    }

    /// <summary>
    /// This method is used to create a completed operation result with an optional value.
    /// </summary>
    /// <param name="value">The optional value to associate with the operation result.</param>
    public static DtoOperationResultBase<TUid> Completed(DtoBase<TUid>? value = null, bool returnReference = true)
    {
        return new DtoOperationResultBase<TUid>(true, null, value, returnReference);
    }
    
    /// <summary>
    /// This method is used to create a successful operation result with a message and a container that holds the value.
    /// </summary>
    /// <param name="message">The message to associate with the operation result.</param>
    /// <param name="value">The value to be contained in the operation result.</param>
    public static DtoOperationResultBase<TUid> Complete<T>(string? message, T value) where T : class, new()
    {
        // A value that is already a DtoBase is returned as it is, and the message is dropped. Any
        // other class is wrapped in a DtoContainerBase, which keeps the message.
        if (value is DtoBase<TUid> dtoValue)
        {
            return CompleteDto(dtoValue);
        }
        
        return new DtoOperationResultBase<TUid>(message, new DtoContainerBase<T, TUid>(value));
    }

    /// <summary>
    /// This method is used to create a successful operation result with a container that holds the provided value.
    /// </summary>
    /// <param name="value">The value to be contained in the operation result.</param>
    public static DtoOperationResultBase<TUid> Complete<T>(T value) where T : class, new()
    {
        return Complete<T>(null, value);
    }
    
    private static DtoOperationResultBase<TUid> CompleteDto(DtoBase<TUid> value)
    {
        return new DtoOperationResultBase<TUid>(null, value);
    }

    public static DtoOperationResultBase<TUid> CompleteList<T>(IEnumerable<T>? value = null) where T : DtoBase<TUid>
    {
        // When the input is null, an empty list is stored instead, so Value is never null from
        // this method.
        return new DtoOperationResultBase<TUid>(null, new DtoList<T, TUid>(value ?? Enumerable.Empty<T>()));
    }
    
    public static DtoOperationResultBase<TUid> CompleteListCnt<T>(IEnumerable<T>? value = null) where T : class, new()
    {
        return new DtoOperationResultBase<TUid>(null, new DtoContainerList<T, TUid>(value ?? Enumerable.Empty<T>()));
    }

    public static DtoOperationResultBase<TUid> Failed(Exception? ex)
    {
        // A null exception gives an empty message rather than a null one.
        return new DtoOperationResultBase<TUid>(false, ex?.Message ?? "");
    }
    
    public static DtoOperationResultBase<TUid> Failed(string? ex)
    {
        return new DtoOperationResultBase<TUid>(false, ex ?? "");
    }

    /// <summary>
    /// Only StatusCode and Message are written. DetailedMessage, Value, ReturnReference and
    /// ReportFullPercents are not carried through this serialization path.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(ParamsKeys.StatusCode, StatusCode);
        info.AddValue(ParamsKeys.Message, Message);
    }

    /// <summary>
    /// This constructor reads back just the two keys that GetObjectData writes. Every other member
    /// keeps its default value.
    /// </summary>
    public DtoOperationResultBase(SerializationInfo info, StreamingContext context)
    {
        StatusCode = (int)info.GetValue(ParamsKeys.StatusCode, (typeof(int)))!;
        Message = info.GetString(ParamsKeys.Message);
    }
}
