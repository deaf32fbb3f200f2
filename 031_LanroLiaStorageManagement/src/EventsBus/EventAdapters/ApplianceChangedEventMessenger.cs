/*
 * Splits appliance add and remove events into an internal raising side and a public subscription
 * side; the messenger inherits the notifier, so one implementation serves both.
 */
using JetBrains.Annotations;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.EventsBus.EventAdapters
{

	internal interface IApplianceChangedEventMessenger
		: IApplianceChangedNotifier
	{
		public Task RaiseApplianceAddedEventAsync(ApplianceAddedEventArgs args);

		public Task RaiseApplianceRemovedEventAsync(ApplianceRemovedEventArgs args);
	}


	/// <summary>
	/// Public view with subscriptions only, so code outside the assembly cannot raise events
	/// through it.
	/// </summary>
	public interface IApplianceChangedNotifier
	{
		[PublicAPI]
		IEventNotifier<EventMessage> OnApplianceAdded { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnApplianceRemoved { get; }
	}
}
