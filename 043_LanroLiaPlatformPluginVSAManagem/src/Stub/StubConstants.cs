namespace LanroLia.Platform.Plugin.VSAManagement.Stub
{
    /// <summary>This class stores the constants which are used in this plugin</summary>
    public class StubConstants
    {
        /// <summary>This constant is used as key to get stub by GetParameter() method</summary>
        public const string StubParameterName = "vsaComponentStub";
    }
}
