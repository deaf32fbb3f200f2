namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Resources
{
    /// <summary>
    /// Provides resources dictionary ids for localisation.
    /// </summary>
    public class StubCommandResources
    {
        /// <summary>
        /// Preparing.
        /// </summary>
        public const string RID_PREPARING = "Preparing";

        /// <summary>
        /// Finalizing.
        /// </summary>
        public const string RID_FINALIZING = "Finalizing";

        /// <summary>
        /// Successfully Completed.
        /// </summary>
        public const string RID_COMPLETED = "Successfully Completed";
    }
}
