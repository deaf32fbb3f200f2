namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    /// <summary>
    /// The VSA management plugin adapter as PlatformServices hands it out.
    /// </summary>
    public interface IVSAManagmentAdapter
    {
    }
}
