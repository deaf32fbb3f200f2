namespace LanroLia
{
    // the following codeboock has been added to all projects for building the product
    // not sure that we need it in all backend projects, but at least we need it in those projects
    // are making executables
    class ProductBuildInfo
    {
        /// <summary>
        /// Build constants are compile-time values, so each assembly referencing them bakes in its
        /// own copy; anything comparing versions sees whatever was built in.
        /// </summary>
        public const string AssemblyVersion = "1.22.333"; // replaced by the build system with real version.
        public const string AssemblyCompany = "Contoso Labs Ltd";
        public const string AssemblyCopyright = "© Contoso Labs Ltd. All rights reserved.";
        public const string AssemblyFileVersion = "1.22.0.333";// replaced by the build system with real version.
        public const string AssemblyInformationalVersion = "1.22.0.333";// replaced by the build system with real version.
        public const string AssemblyConfiguration = "Release";// replaced by the build system with related to building environment name.
    }
}
