/*
 * Lists the NFS and SMB shares described in a JSON storage file. Initialize must run first: it
 * reads the file path from the TUI:Storage configuration key and stores it in the singleton.
 * GetShareInfo then parses the file into StorageInfo and flattens both dictionaries into Share
 * objects, with NFS entries first. When the path is unset or the file is absent, an empty list
 * comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Utils;
using LanroLia.Utils.Extensions;
using LanroLia.Utils.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.TUI
{
    public class TUIService: Singleton<TUIService>
    {
        private const string TUIStorageConfigParam = "TUI:Storage";
        private string _storageFilename;
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        private TUIService() { }

        public void Initialize(IConfigurationRoot configurationRoot)
        {
            // If the key is missing, the path is empty, and GetShareInfo then returns an empty
            // list without touching the disk.
            _storageFilename = configurationRoot.GetValue<string>(TUIStorageConfigParam, string.Empty);

            _logger.Info($"TUI Storage file: '{_storageFilename}'");
        }

        public List<Share> GetShareInfo()
        {
            var sharesList = new List<Share>();
            if (string.IsNullOrEmpty(_storageFilename))
            {
                return sharesList;
            }

            try
            {
                if (!File.Exists(_storageFilename))
                {
                    _logger.Warn($"File '{_storageFilename}' not exists");
                    return sharesList;
                }

                // A file such as {"nfs":{"/export/a":"/mnt/a"}} gives one NFS Share with Path
                // /export/a and MountPath /mnt/a.
                var storageInfo =
                    JsonSerializationHelper.FromJsonNew<StorageInfo>(File.ReadAllText(_storageFilename));

                if (!storageInfo.Nfs.IsNullOrEmpty())
                {
                    foreach (var nfsShare in storageInfo.Nfs)
                    {
                        sharesList.Add(new Share
                        {
                            Path = nfsShare.Key,
                            MountPath = nfsShare.Value,
                            Type = ShareType.NFS,
                        });
                    }
                }

                if (!storageInfo.Smb.IsNullOrEmpty())
                {
                    foreach (var smbShare in storageInfo.Smb)
                    {
                        sharesList.Add(new Share
                        {
                            Path = smbShare.Key,
                            MountPath = smbShare.Value,
                            Type = ShareType.SMB,
                        });
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"GetShareInfo failed with error: {e.Message}");
                _logger.Trace($"GetShareInfo failed with error. StackTrace: {e.StackTrace}");
            }

            _logger.Info($"Found {sharesList.Count} TUI shares");
            return sharesList;
        }
    }

    public class Share
    {
        public string Path { get; set; }
        public string MountPath { get; set; }
        public ShareType Type { get; set; }
    }

    [Serializable]
    [DataContract]
    public class StorageInfo
    {
        /// <summary>
        /// Each dictionary maps a share path (key) to its mount path (value); either one may be
        /// absent from the file.
        /// </summary>
        [DataMember(Name = "nfs")] 
        public Dictionary<string, string> Nfs { get; set; }
        [DataMember(Name = "smb")] 
        public Dictionary<string, string> Smb { get; set; }
    }
}
