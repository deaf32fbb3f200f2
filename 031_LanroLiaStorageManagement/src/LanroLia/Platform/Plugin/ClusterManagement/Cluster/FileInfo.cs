/*
 * A data holder for one file: id, name, full path, description, size in bytes, shared volume name,
 * image state, optional import date and a mounted flag.
 */
using System;

namespace LanroLia.Platform.Plugin.ClusterManagement.Cluster
{
    public class FileInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullPath { get; set; }
        public string Description { get; set; }
        public long SizeBytes { get; set; }
        public string ClusterSharedVolumeName { get; set; }
        public ImageState State { get; set; }
        public DateTime? ImportDate { get; set; }
        public bool IsMounted { get; set; }
    }
}
