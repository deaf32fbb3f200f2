/*
 * Logging helpers for NLog's ILogger. One writes an error entry: a title line followed by JSON
 * holding the calling method's name, the exception type and the exception itself. The other
 * returns a disposable that logs a start line and, once disposed, the elapsed time. Serialization
 * tries three increasingly reduced shapes in turn, so an exception that Json.NET cannot serialize
 * still yields some output.
 */
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Helpers;

public static class Extensions
{
	/// <summary>
	/// Returned boxed as IDisposable, with the stopwatch started in the constructor so timing spans
	/// a using block; MeasureTime(log, "Load") logs "Load. Started..." and later "Load. Finished
	/// in" followed by the elapsed TimeSpan.
	/// </summary>
	private struct TimeMeasurer : IDisposable
	{
		public TimeMeasurer(ILogger logger, string title)
		{
			logger.Info(title + ". Started...");
			_logger = logger;
			_title = title;
			_sw = Stopwatch.StartNew();
		}

		public void Dispose()
		{
			_sw.Stop();
			_logger.Info($"{_title}. Finished in {_sw.Elapsed}");
		}

		private readonly ILogger _logger;
		private readonly Stopwatch _sw;
		private readonly string _title;
	}

	/// <summary>
	/// IgnoreSerializableInterface makes Json.NET write exceptions through their public properties,
	/// InnerException included, rather than through ISerializable.
	/// </summary>
	private static readonly JsonSerializerSettings SerializerSettingsHard = new()
	{
		Formatting = Formatting.Indented,
		NullValueHandling = NullValueHandling.Ignore,
		DefaultValueHandling = DefaultValueHandling.Ignore,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		ContractResolver = new DefaultContractResolver
		{
			IgnoreSerializableInterface = true
		}
	};

	private static readonly JsonSerializerSettings SerializerSettingsSoft = new()
	{
		Formatting = Formatting.Indented,
		NullValueHandling = NullValueHandling.Ignore,
		DefaultValueHandling = DefaultValueHandling.Ignore,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore
	};

	/// <summary>
	/// CallerMemberName supplies the calling method's name when the argument is omitted.
	/// </summary>
	public static void LogError(this ILogger logger, [DisallowNull] Exception exc, string? title = null,
		[CallerMemberName] string methodName = null!)
	{
		var details = SerializeException(exc, methodName);

		var errorSb = new StringBuilder(1024);
		// With no title, the exception message becomes the first line of the entry.
		errorSb.AppendLine(title ?? exc?.Message);
		errorSb.Append(details);

		logger.Error(errorSb.ToString());
	}

	public static IDisposable MeasureTime(this ILogger logger, string title)
	{
		return new TimeMeasurer(logger, title);
	}

	private static string SerializeException(Exception? exc, string methodName)
	{
		var detailsObj = new
		{
			MethodName = methodName,
			ExcTypeName = exc?.GetType().FullName,
			Exception = exc
		};

		var json = "";
		//try serializing the exception along with its inner exception and other properties
		try
		{
			json = JsonConvert.SerializeObject(detailsObj, SerializerSettingsHard);
		}
		catch
		{
			//try serializing the exception without its inner exception
			try
			{
				json = JsonConvert.SerializeObject(detailsObj, SerializerSettingsSoft);
			}
			catch
			{
				//serialize the basic info about exception
				var detailsObj1 = new
				{
					MethodName = methodName,
					ExcTypeName = exc?.GetType().FullName,
					ErrorMessage = exc.Message,
					Stacktrace = exc.StackTrace
				};

				json = JsonConvert.SerializeObject(detailsObj1, Formatting.Indented);
			}
		}

		// Escaped \r\n and \n sequences inside JSON strings become real line breaks, so stack
		// traces print across several lines; the \r\n pair is replaced first so it is not split.
		return json.Replace(@"\r\n", "\r\n").Replace(@"\n", "\n");
	}
}
