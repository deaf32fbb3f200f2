/*
 * Pairs one resource group string with a list of resource name strings in two public fields.
 */
using System.Collections.Generic;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public class ResourcesUsageQuery
    {
        public string ResourceGroup;
        public List<string> Resources;
    }
}
