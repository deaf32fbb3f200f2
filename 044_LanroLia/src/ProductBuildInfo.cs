/*
 * Compile-time string constants describing this assembly's version, title, product, description
 * and build configuration; Program reads AssemblyVersion from here as the platform build version.
 */
namespace LanroLia
{
    class ProductBuildInfo
    {
        /// <summary>
        /// The file and informational versions hold the same value but are separate constants, so
        /// editing one leaves the others unchanged.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";
        public const string AssemblyCopyright = "Copyright 2020 XXX";
        public const string AssemblyFileVersion = "1.0.0.0";
        public const string AssemblyInformationalVersion = "1.0.0.0";
        public const string AssemblyTitle = "LanroLia.TelegrafMetricsStore";
        public const string AssemblyProduct = "Telegraf Metrics Store";
        public const string AssemblyCompany = "MiveRel Software Inc.";
        public const string AssemblyDescription = "Telegraf Metrics Store";
        public const string AssemblyConfiguration = "Release";
    }
}
