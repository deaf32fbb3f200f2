/*
 * Holds assembly metadata as compile-time string constants. Because they are const, their values
 * are copied into any code that references them when that code is compiled.
 */
#region

using System;
using System.Reflection;

#endregion

namespace LanroLia
{
    internal class ProductBuildInfo
    {
        public const string AssemblyVersion = "2.8.4750.7139";
        public const string AssemblyCopyright = "Copyright 2020 XXX";
        public const string AssemblyFileVersion = "2.8.4750.7139";
        public const string AssemblyInformationalVersion = "2.8.4750.7139";
        public const string AssemblyTitle = "Management Console";
        public const string AssemblyProduct = "MiveRel VSA";
        public const string AssemblyCompany = "MiveRel Software Inc.";
        public const string AssemblyDescription = "MiveRel Software Inc.";
    }
}
