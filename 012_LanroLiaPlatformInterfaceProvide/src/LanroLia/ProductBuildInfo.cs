namespace LanroLia
{
    internal class ProductBuildInfo 
    {
        /// <summary>
        /// The file and informational versions below carry the same four-part value.
        /// </summary>
        public const string AssemblyVersion = "2.7.4321.6971";

        public const string AssemblyCopyright = "Copyright 2020 XXX";
        public const string AssemblyFileVersion = "2.7.4321.6971";
        public const string AssemblyInformationalVersion = "2.7.4321.6971";
        public const string AssemblyTitle = "Management Console";
        public const string AssemblyProduct = "MiveRel VSA";
        public const string AssemblyCompany = "MiveRel Software Inc.";
        public const string AssemblyDescription = "MiveRel Software Inc.";
    }
}
