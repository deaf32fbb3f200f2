/*
 * Plain settings carrier for log collection: an endpoint, a zip destination path, and files to
 * zip.
 */
using System.Collections.Generic;

namespace LanroLia.Common.DTO.Appliance
{
    public class DtoCollectLogsSettings
    {
        public string TargetEndpoint { get; set; }
        public string DestinationZipLogsPath { get; set; }
        /// <summary>
        /// Starts null, since no list is created here.
        /// </summary>
        public List<string> LogFilesToZip { get; set; }
    }
}
