/*
 * Non-generic CommandResponse over object results. Each static factory builds the generic response
 * and then wraps it through the private copy constructor, so callers get this type.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Common.Command
{
	/// <summary>
	/// The response of a command whose result may be of any type.
	/// </summary>
	[DataContract]
	public class CommandResponse : CommandResponse<object>
	{
		/// <summary>
		/// Protected, so only derived types create an empty response.
		/// </summary>
		protected CommandResponse()
		{
		}

		private CommandResponse(CommandResponse<object> response) : base(response)
		{
		}

		/// <summary>
		/// new hides the base factory of the same name, so calls through this type return
		/// CommandResponse instead of CommandResponse&lt;object&gt;.
		/// </summary>
		static public new CommandResponse CreateFailResponse(Exception ex)
		{
			return new CommandResponse(CommandResponse<object>.CreateFailResponse(ex));
		}

		static public new CommandResponse CreateFailResponseWithOperationResult(Exception ex)
		{
			return new CommandResponse(CommandResponse<object>.CreateFailResponseWithOperationResult(ex));
		}

		static public new CommandResponse CreateAsyncResponse(string asyncTaskId)
		{
			return new CommandResponse(CommandResponse<object>.CreateAsyncResponse(asyncTaskId));
		}

		static public new CommandResponse CreateCompleteResponse(object responseData)
		{
			return new CommandResponse(CommandResponse<object>.CreateCompleteResponse(responseData));
		}
	}
}
