/*
 * Serializable result shapes for reporting operations: OperationResult holds a code and error
 * texts, DetailOperationResult wraps one with an operation name and a success or failed status,
 * and CreateOperationResult adds an id.
 */
using System;
using System.Runtime.Serialization;


namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
	[Serializable]
	[DataContract]	
	public class OperationResult
	{
	    [DataMember(Name = "code")]
        public int Code
		{
            get;
            set;
        }

	    [DataMember(Name = "error_exinfo")]
        public string ErrorInfo { get; set; }

        [DataMember(Name = "error_message")]
		public string ErrorMessage { get; set; }

        /// <summary>
        /// Returns a generic OperationResult&lt;string&gt; around the text "success", typed as
        /// object; FailedStatus does the same with "failed".
        /// </summary>
        public static object SuccessStatus()
		{
            return new OperationResult<string>("success");
        }

        public static object FailedStatus()
        {
            return new OperationResult<string>("failed");
        }
	}
	
	[Serializable]
	[DataContract]
	public class DetailOperationResult
	{
	    [DataMember(Name = "operation_type")]
        public string OperationName
		    {
		    	get; set;
		    }
		
        [DataMember(Name = "operation_status")]
        public string Status
            {
                get; set;
            }

        [DataMember(Name = "result")]
        public OperationResult Result { get; set; }
				
		public DetailOperationResult(string operationName, bool isSuccess)
		{
			// Example: ("remove", false) gives Code -1, ErrorMessage and Status "failed"; true
			// gives Code 0 and "success" for both.
			Result = new OperationResult
			{
				Code = isSuccess ? 0 : -1,
				ErrorInfo = "",
				ErrorMessage = isSuccess ? "success" : "failed"
			};

			OperationName = operationName;
			Status = isSuccess ? "success" : "failed";
		}
		
		
		public DetailOperationResult(string operationName, bool isSuccess, OperationResult result)
		{
			Result = result;
			OperationName = operationName;
			// Status comes from isSuccess alone; nothing checks that it agrees with the supplied
			// Result.
			Status = isSuccess ? "success" : "failed";
		}
	}
    
	
	[Serializable]
	[DataContract]
	public class CreateOperationResult : DetailOperationResult
    {
        /// <summary>
        /// Get-only, so the id can be set only by the constructor.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; }
		
		public CreateOperationResult(string id, string operationName, bool isSuccess) : base(operationName, isSuccess)
		{
			this.Id = id;
		}
    }
}
