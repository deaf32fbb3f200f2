/*
 * Defines the response shapes for operations. OperationResult carries a code, error info and a
 * message under data-contract names, and its static helpers return anonymous objects with a status
 * text. DetailOperationResult wraps an OperationResult with an operation name and a "success" or
 * "failed" status. CreateOperationResult adds the created id.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

using System;
using System.Runtime.Serialization;

using LanroLia.Common.Data.Model;

[Serializable]
[DataContract]
public class OperationResult
{
    [DataMember(Name = "code")]
    public int Code { get; set; }

    [DataMember(Name = "errorExinfo")]
    public string ErrorInfo { get; set; }

    [DataMember(Name = "errorMessage")]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Returns an anonymous object, not an OperationResult, serialized as just a status field.
    /// </summary>
    public static object SuccessStatus()
    {
        return new {status = "success"};
    }

    public static object FailedStatus()
    {
        return new {status = "failed"};
    }
}

[Serializable]
[DataContract]
public class DetailOperationResult
{
    [DataMember(Name = "operationType")]
    public string OperationName { get; set; }

    [DataMember(Name = "operationStatus")]
    public string Status { get; set; }

    [DataMember(Name = "result")]
    public OperationResult Result { get; set; }

    /// <summary>
    /// Builds the inner result from the flag alone. Example: isSuccess false gives Code -1,
    /// ErrorMessage "failed" and Status "failed"; true gives 0 and "success".
    /// </summary>
    public DetailOperationResult(string operationName, bool isSuccess)
    {
        Result = new OperationResult
        {
            Code = isSuccess ? 0 : -1,
            ErrorInfo = "",
            ErrorMessage = isSuccess ? "success" : "failed"
        };

        OperationName = operationName;
        Status = isSuccess ? "success" : "failed";
    }

    /// <summary>
    /// Status comes only from isSuccess, not from result.Code, so the two can disagree. The result
    /// is stored as passed, including null.
    /// </summary>
    public DetailOperationResult(string operationName, bool isSuccess, OperationResult result)
    {
        Result = result;
        OperationName = operationName;
        Status = isSuccess ? "success" : "failed";
    }
}

[Serializable]
[DataContract]
public class CreateOperationResult : DetailOperationResult
{
    /// <summary>
    /// Get-only, set once in the constructor. The base constructor fills the default result.
    /// </summary>
    [DataMember(Name = "id")]
    public string Id { get; }

    public CreateOperationResult(string id, string operationName, bool isSuccess) : base(operationName, isSuccess)
    {
        Id = id;
    }
}
