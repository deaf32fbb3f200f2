/*
 * Declares a two-value image state enum: Active is 0 and Inactive is 1.
 */
using LanroLia.Storage.Management.Converters;
using Newtonsoft.Json;

namespace LanroLia.Platform.Plugin.ClusterManagement.Cluster
{
    public enum ImageState
    {
        Active = 0, 
        Inactive = 1
    };
}
