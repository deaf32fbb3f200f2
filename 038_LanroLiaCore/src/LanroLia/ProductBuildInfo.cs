using System;

namespace LanroLia
{
    /// <summary>
    /// Build and product values kept as compile-time constants; the three version strings are
    /// identical and must be changed together.
    /// </summary>
    internal class ProductBuildInfo
    {
        public const string AssemblyVersion = "2.6.3414.6809";
        public const string AssemblyCopyright = "Copyright 2020 XXX";
        public const string AssemblyFileVersion = "2.6.3414.6809";
        public const string AssemblyInformationalVersion = "2.6.3414.6809";
        public const string AssemblyTitle = "Management Console";
        public const string AssemblyProduct = "MiveRel VSA";
        public const string AssemblyCompany = "MiveRel Software Inc.";
        public const string AssemblyDescription = "MiveRel Software Inc.";
    }
}
