/*
 * Holds the start-up parameter string MetricsStoreFileStub as a shared constant.
 */
namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider;

static internal class StartUpParams
{
	public const string MetricsStoreFileStubMode = "MetricsStoreFileStub";
}
