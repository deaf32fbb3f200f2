/*
 * Carries a command outcome in one of three states: failed with an error text, pending with an
 * async task id, or completed with a result list. CreateCompleteResponse routes data through
 * dynamic overload resolution to a CreateResponseInstance overload, and the implicit operators
 * turn that typed response into CommandResponse<T>. Callers check IsFailed and IsCompleted before
 * reading results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using System.Runtime.Serialization;

namespace LanroLia.Common.Command
{
	[DataContract]
	public class CommandResponse<T> where T : class
	{
		[DataMember] private List<T> _result;
		[DataMember] private bool _failed;
		[DataMember] private string _asyncTaskId = "";
		[DataMember] private string _errorMessage = "";
		[DataMember] private bool _reportFullPercents = true;

		protected CommandResponse()
		{
		}

		protected CommandResponse(CommandResponse<T> response)
		{
			_result = response._result;
			_failed = response._failed;
			_asyncTaskId = response._asyncTaskId;
			_errorMessage = response._errorMessage;
			_reportFullPercents = response._reportFullPercents;
		}

		/// <summary>
		/// Joins the messages of the exception and each inner exception, each followed by a
		/// newline: outer "A" over inner "B" gives "A", newline, "B", newline.
		/// </summary>
		static private string GetExceptionMessage(Exception ex)
		{
			string msg = "";
			for (Exception e = ex; e != null; e = e.InnerException)
				msg += e.Message + Environment.NewLine;
			return msg;
		}

		static public CommandResponse<T> CreateFailResponse(Exception ex)
		{
			return new CommandResponse<T> { _failed = true, _errorMessage = GetExceptionMessage(ex) };
		}

		/// <summary>
		/// Returns CommandResponse&lt;object&gt; whatever T is; its single result carries only the
		/// outer exception message, while the error text holds the whole chain.
		/// </summary>
		static public CommandResponse<object> CreateFailResponseWithOperationResult(Exception ex)
		{
			return new CommandResponse<object>
			{
				_failed = true,
				_errorMessage = GetExceptionMessage(ex),
				_result = new List<object> { new DtoOperationResult(false, ex.Message, true, true) }
			};
		}

		static public CommandResponse<T> CreateAsyncResponse(string asyncTaskId)
		{
			return new CommandResponse<T> { _asyncTaskId = asyncTaskId };
		}

		static public CommandResponse<T> CreateCompleteResponse(object responseData)
		{
			// A null payload yields a response that is neither failed nor holding results, so
			// IsCompleted reports false.
			if (responseData == null)
				return new CommandResponse<T>();

			// The dynamic argument picks the overload by runtime type, and data matching no
			// specific overload gets the empty object-version response; the returned value is
			// converted to CommandResponse<T> at runtime.
			return CreateResponseInstance((dynamic)responseData);
		}

		static CommandResponse<T> CreateResponseInstance(object t)
		{
			return new CommandResponse<T>();
		}

		static CommandResponse<DtoBase<string>> CreateResponseInstance(IEnumerable<DtoBase> responseData)
		{
			return new CommandResponse<DtoBase<string>> { _result = new List<DtoBase<string>>(responseData) };
		}

		/// <summary>
		/// Wraps the one operation result; the failed flag is the inverse of its IsSuccess.
		/// </summary>
		static CommandResponse<DtoBase<TUid>> CreateResponseInstance<TUid>(DtoOperationResultBase<TUid> responseData)
		{
			return new CommandResponse<DtoBase<TUid>>
			{
				_result = new List<DtoBase<TUid>> { (DtoBase<TUid>)responseData },
				_failed = !responseData.IsSuccess(),
				_reportFullPercents = responseData.ReportFullPercents
			};
		}

		static CommandResponse<DtoBase<string>> CreateResponseInstance(DtoOperationResult responseData)
		{
			return new CommandResponse<DtoBase<string>>
			{
				_result = new List<DtoBase<string>> { responseData },
				_failed = !responseData.IsSuccess(),
				_reportFullPercents = responseData.ReportFullPercents
			};
		}

		public string TaskId { get { return _asyncTaskId; } }

		public bool IsFailed()
		{
			return _failed;
		}

		public bool IsCompleted()
		{
			// An async-only response has no list and is not failed, so it counts as pending; an
			// empty list still counts as completed.
			return _result != null || _failed;
		}

		public string ErrorMessage { get { return _errorMessage; } }
		public bool ReportFullPercents { get { return _reportFullPercents; } }

		public T GetResult()
		{
			return _result != null && _result.Count > 0 ? _result[0] : null;
		}

		public IEnumerable<T> GetResults()
		{
			return _result;
		}

		public TRes GetResult<TRes>() where TRes : class
		{
			if (!IsCompleted())
				return null;

			if (_result == null)
				return null;

			// Any requested type that implements IEnumerable gets the whole list, cast to the
			// first generic argument of TRes; TRes must itself be generic or this indexing throws.
			if (typeof(TRes).GetInterface(typeof(IEnumerable).Name) != null)
			{
				Type itemType = typeof(TRes).GetGenericArguments()[0];
				// For TRes of IEnumerable<DtoBase<string>>, an empty list becomes
				// Enumerable.Empty<DtoBase<string>>(), otherwise a lazy Cast over the stored list
				// that checks element types only when enumerated.
				if (_result.Count == 0)
					return typeof(Enumerable).GetMethod("Empty").MakeGenericMethod(itemType).Invoke(null, null) as TRes;

				return typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(itemType).Invoke(null, new object[] { _result }) as TRes;
			}

			// Other types get the first item via as, so a mismatched type yields null instead of
			// throwing.
			return _result.Count > 0 ? _result[0] as TRes : null;
		}

		/// <summary>
		/// ToList forces the cast, so every stored element must be a T or the conversion throws;
		/// the source list must not be null.
		/// </summary>
		static public implicit operator CommandResponse<T>(CommandResponse<DtoBase<string>> commandResponse)
		{
			return new CommandResponse<T>
			{
				_asyncTaskId = commandResponse._asyncTaskId,
				_errorMessage = commandResponse._errorMessage,
				_failed = commandResponse._failed,
				_reportFullPercents = commandResponse._reportFullPercents,
				_result = commandResponse._result.Cast<T>().ToList(),
			};
		}

		static public implicit operator CommandResponse<T>(CommandResponse<DtoBase<long>> commandResponse)
		{
			return new CommandResponse<T>
			{
				_asyncTaskId = commandResponse._asyncTaskId,
				_errorMessage = commandResponse._errorMessage,
				_failed = commandResponse._failed,
				_reportFullPercents = commandResponse._reportFullPercents,
				_result = commandResponse._result.Cast<T>().ToList(),
			};
		}
	}
}
