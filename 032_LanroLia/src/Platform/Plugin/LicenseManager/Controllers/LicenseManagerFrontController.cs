/*
 * Connects the plugin's license commands to the storage-array singleton. The constructor
 * initializes that shared instance with the platform's configuration, appliance management service
 * and persistent storage, so it must run before any other method. Activation decodes the base64
 * license into a uniquely named temporary file and reopens it as a stream for the array. It
 * deletes that file on both success and failure. License info and virtual-volume capacity both
 * look up the node whose IP is the loopback address. Activation and removal turn exceptions into
 * failed result objects, while license info logs and rethrows.
 */
#nullable disable

using System;
using System.Linq;
using LanroLia.Common;
using LanroLia.Platform.Plugin.LicenseManager.DTO;
using System.IO;
using LanroLia.Platform.Plugin.LicenseManager.Controllers.Interfaces;
using NLog;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Storage;
using LanroLia.Common.Services;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Platform.Plugin.LicenseManager.Controllers
{
    public class LicenseManagerFrontController : ILicenseManagerFrontController
    {
        #region members
        /// <summary>
        /// Prefix only: each activation appends a new GUID, so concurrent uploads write to
        /// different files.
        /// </summary>
        private const string LICENSE_FILE_PATH = "/tmp/vsa_license";
        private static ILogger _logger = LogManager.GetCurrentClassLogger();
        private IStorageArray _storageArray;
        #endregion

        #region constructor

        public LicenseManagerFrontController(IPlatform platform)
        {

            // Initialize is called on the shared instance every time this controller is
            // constructed, with the last argument passed as null.
            _storageArray = StorageArray.Instance;

            _storageArray.Initialize(platform.Parameters.AppConfig,
                platform.Services.GetService<IPlatformApplianceManagementService>(),
                platform.Services.GetService<IPersistService>().Storage,
                null);
        }

        #endregion

        #region public methods

        public LicenseActivateResult ActivateLicense(DtoLicenseApply licenseUpload)
        {
            _logger.Info("Start activating license");
            string filePath = LICENSE_FILE_PATH + Guid.NewGuid().ToString();
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                // Malformed base64 throws FormatException and a null License throws
                // ArgumentNullException; the catch turns both into a failed result.
                var data = Convert.FromBase64String(licenseUpload.License);
                // The write stream is flushed and closed before the file is reopened for reading,
                // so the reader sees all bytes.
                var fStream = new FileStream(filePath, FileMode.Create);
                fStream.Write(data, 0, data.Length);
                fStream.Flush();
                fStream.Close();

                // The using declaration disposes this stream when the try block exits, before
                // finally deletes the file; ContentLength is the decoded byte count, not the
                // base64 length.
                using var licenseFile = File.OpenRead(filePath);
                LicenseActivateResult result = _storageArray.ActivateLicense(new LicenseUpload { Body = licenseFile, ContentLength = data.Length });
                _logger.Info("License activation compleated");
                return result;

            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Failed activate license. Error:{0}", e.Message));
                return new LicenseActivateResult() { Success = false, Message = e.Message };
            }
            finally
            {
                // Runs after a normal return and after a caught failure, so the decoded license
                // does not stay on disk.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }

        }

        public LicenseRemoveResult DeleteLicense()
        {

            _logger.Info("Start removing license");

            try
            {

                LicenseRemoveResult result = _storageArray.DeleteLicense();
                _logger.Info("License removing compleated");
                return result;

            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Failed remove license. Error:{0}", e.Message));
                return new LicenseRemoveResult() { Success = false, Message = e.Message };
            }

        }

        public DtoStorageNodeLicense GetLicenseInfo()
        {

            _logger.Info("Start getting license info");
            try
            {
                var license = _storageArray.StorageNodes.Where(x => x.Ip == "127.0.0.1").SingleOrDefault()?.License;
                _logger.Info("Getting license info compleated");
                return license;

            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Failed get license info. Error:{0}", e.Message));
                // Unlike activation and removal, errors here reach the caller instead of becoming
                // a result object.
                throw;
            }

        }

        public long GetStorageUsedCapacity()
        {
            var usage = _storageArray.GetStorageUsage();
            long usedCapacity = 0;
            // A null usage report counts as 0 bytes used.
            if (usage != null)
            {
                usedCapacity = usage.Used;
            }

            return usedCapacity;
        }

        public long GetUsedMiverelVsanCapacity()
        {
            var localNode = _storageArray.StorageNodes.Where(x => x.Ip == "127.0.0.1").SingleOrDefault();
            var sharedUpvhdVolumes = _storageArray.GetVirtualVolumes(localNode.Uid);

            // Sums Capacity over the local node's virtual volumes: volumes of 100 and 250 give
            // 350, and an empty list gives 0.
            return sharedUpvhdVolumes.Select(v => v.Capacity).Sum();
        }


        #endregion
    }
}
