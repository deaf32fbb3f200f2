/*
 * Normalizes and checks resampler options before they are used.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;

internal static class MetricResamplerOptionsHelper
{
	/// <summary>
	/// Tables, Plugins and each plugin's Fields must be non-null, or the loops throw. Names are
	/// trimmed and lowercased, so " CPU " becomes "cpu".
	/// </summary>
	public static void FixMistakes(MetricResamplerOptions options)
	{
		static string FixName(string name) => name.Trim().ToLower();

		if (options == null)
		{
			throw new ArgumentNullException(nameof(options));
		}

		foreach (var table in options.Tables)
		{
			table.Name = FixName(table.Name);
		}

		foreach (var plugin in options.Plugins)
		{
			plugin.Name = FixName(plugin.Name);
			foreach (var field in plugin.Fields)
			{
				field.Name = FixName(field.Name);
				// Tag values are only trimmed, so their case is kept, and a null stays null.
				field.TagValue = field.TagValue?.Trim();
			}
		}
	}

	public static void ValidateOptions(MetricResamplerOptions options)
	{
		foreach (var plugin in options.Plugins)
		{
		}
	}

	/// <summary>
	/// The first field is the reference. Fields with types A, A, B throw with a message naming A.
	/// The Type check runs first, so when both Type and DataType differ, the Type message is the
	/// one reported.
	/// </summary>
	public static void ValidateFieldsOptions(MetricResamplerOptions.FieldOptions[] fieldsOptions)
	{
		if (fieldsOptions == null || fieldsOptions.Length == 0)
		{
			throw new ArgumentException("At least one field name must be defined.", nameof(fieldsOptions));
		}

		var fieldType = fieldsOptions[0].Type;
		var fieldDataType = fieldsOptions[0].DataType;
		// A field that differs in Type from the first is rejected.
		if (Array.Exists(fieldsOptions,
			i => i.Type != fieldType))
		{
			throw new InvalidOperationException($"All defined fields must be of the same type '{fieldType}'.");
		}

		if (Array.Exists(fieldsOptions,
			i => i.DataType != fieldDataType))
		{
			throw new InvalidOperationException($"All defined fields must be of the same data type '{fieldDataType}'.");
		}
	}
}
