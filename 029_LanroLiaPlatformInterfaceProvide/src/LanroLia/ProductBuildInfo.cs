/*
 * Compile-time assembly metadata strings for version, title, product, company and description;
 * being const, their values are copied into any assembly that references them at build time.
 */
using System.Reflection;
using System.Resources;

namespace LanroLia {
	internal class ProductBuildInfo
	{
		public const string AssemblyVersion = "1.0.1.2";
		public const string AssemblyCopyright = "Copyright 2020 XXX";
		public const string AssemblyFileVersion = "1.0.1.2";
		public const string AssemblyInformationalVersion = "1.0.1.2";
		public const string AssemblyTitle = "MiveRel.VSALicenseManager";
		public const string AssemblyProduct = "MiveRel VSA";
		public const string AssemblyCompany = "MiveRel Software Inc.";
		public const string AssemblyDescription = "MiveRel Software Inc.";
	}
}
