/*
 * Declares a class whose only member is an NLog logger named after that class.
 */
using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.EventMonitor
{
	public class VSAEventMonitor
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
	}
}
