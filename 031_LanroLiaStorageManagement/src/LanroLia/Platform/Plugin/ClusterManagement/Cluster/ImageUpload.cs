/*
 * Describes one upload: its uid, an optional content length, the body stream and the content type.
 */
using System.IO;

namespace LanroLia.Platform.Plugin.ClusterManagement.Cluster
{
    public class ImageUpload
    {
        public string Uid { get; set; }
        public long? ContentLength { get; set; }
        public Stream Body { get; set; }
        public string ContentType { get; set; }
    }
}
