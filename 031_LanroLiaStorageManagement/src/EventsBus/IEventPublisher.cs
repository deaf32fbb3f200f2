/*
 * Publishes typed event arguments asynchronously and is contravariant, so a publisher of base args
 * also accepts derived args.
 */
using System;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace LanroLia.Storage.Management.EventsBus
{
	public interface IEventPublisher<in T> where T : EventArgs
	{
		[PublicAPI]
		Task PublishEventAsync(T args);
	}
}
