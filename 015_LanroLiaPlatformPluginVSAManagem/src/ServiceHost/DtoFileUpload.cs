/*
 * Carries an uploaded file as a stream body with its content type and an optional length.
 */
using System.IO;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost
{
    public class DtoFileUpload : DtoBase
    {
        public long? ContentLength { get; set; }
        public Stream Body { get; set; }
        public string ContentType { get; set; }
    }
}
