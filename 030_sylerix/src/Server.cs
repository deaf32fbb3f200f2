/*
 * Wraps a native connection handle obtained from swapi.Connect in a disposable Server class whose
 * properties and methods each forward one swapi call and turn any nonzero return code into a
 * ServiceException carrying swapi's error texts. The handle opened in the constructor is passed to
 * every call and released by Dispose or, if Dispose never completed, by the finalizer. Several
 * getters keep the native result in a private field under lock(this) before converting it to a
 * managed array. Some operations must be called in order: SwitchMaintenanceMode yields a command
 * id that IsCompletedSwitchMaintenanceMode then checks.
 */
using System;
using System.ComponentModel;

namespace sylerix
{
    /// <summary>
    /// Thrown only by Server.ProcessError: Message holds swapi.GetLastErrorMessage and desc holds
    /// swapi.GetLastErrorMessageExtended, both read right after the failed call.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string _message, string _desc) : base(_message)
        {
            desc = _desc;
        }
        /// <summary>
        /// Get-only, so desc is fixed once the constructor assigns it.
        /// </summary>
        public string desc { get; }
    }

    public class Server : IDisposable
    {
        private nint handle; // pimpl
        /// <summary>
        /// This field and those below receive out results in the lock(this) getters; each keeps the
        /// latest result of its getter until the next call overwrites it.
        /// </summary>
        swapi.LicenseInfo _license;
        swapi.NativeArray _ACLRecordsMgmt, _ACLRecordsIscsi;
        swapi.DevicesArray _devices;
        swapi.NativeArray _targets;
        swapi.VtlPatterns _patternsVtl;
        swapi.ListTapesInfo _tapesVtl;
        swapi.ListSlotsInfo _slotsVtl;
        swapi.NativeArray _partnersHa;

        /// <summary>
        /// Every wrapper funnels a swapi return code through here: 0 passes, any other value
        /// throws, so code after the call runs only on success. Example: if GetHostName returns 5,
        /// HostName throws and never returns the out name.
        /// </summary>
        private void ProcessError(int err)
        {
            if (err != 0)
                throw new ServiceException(swapi.GetLastErrorMessage(), swapi.GetLastErrorMessageExtended());
        }
        /// <summary>
        /// Connect fills handle through out; a nonzero result makes ProcessError throw from the
        /// constructor, so the caller never gets an instance. The timeouts are forwarded unchanged,
        /// with defaults of 10000 for sending and 20000 for receiving.
        /// </summary>
        public Server(string addr, string login = "root", string password = "PASSWORD_PLACEHOLDER", uint timeoutSend = 10000, uint timeoutRecv = 20000)
        {
            int err = swapi.Connect(addr, login, password, timeoutSend, timeoutRecv, out handle);
            ProcessError(err);
        }
        /// <summary>
        /// Runs only when Dispose did not reach SuppressFinalize. CloseHandle's code is not passed
        /// to ProcessError here, since an exception escaping a finalizer terminates the process.
        /// </summary>
        ~Server()
        {
            swapi.CloseHandle(handle);
            handle = 0;
        }
        public void Dispose()
        {
            // A zero handle marks the connection closed, so a second Dispose returns at once.
            if (handle == 0)
                return;
            // If CloseHandle fails, ProcessError throws before handle is zeroed and before
            // SuppressFinalize, so the handle stays set and the finalizer will still try to close
            // it.
            ProcessError(swapi.CloseHandle(handle));
            handle = 0;
            GC.SuppressFinalize(this); //disarm destructor
        }
        public string HostName
        {
            // Each read makes a fresh server call; nothing is cached, and the same holds for the
            // other plain getters.
            get
            {
                string name;
                ProcessError(swapi.GetHostName(handle, out name));
                return name;
            }
        }
        public swapi.ServiceInfoBanner VersionInfo
        {
            get
            {
                swapi.ServiceInfoBanner ver;
                ProcessError(swapi.GetVersionInfo(handle, out ver));
                return ver;
            }
        }
        public string StoragePool
        {
            get
            {
                string val;
                ProcessError(swapi.GetStoragePool(handle, out val));
                return val;
            }
            set
            {
                // The value is forwarded unchanged; a later read of StoragePool asks the server
                // again rather than returning what was set.
                ProcessError(swapi.SetStoragePool(handle, value));
            }
        }
        public swapi.SystemInfo SystemInfo
        {
            get
            {
                swapi.SystemInfo si;
                ProcessError(swapi.GetSystemInfo(handle, out si));
                return si;
            }
        }
        public swapi.LicenseInfo License
        {
            get
            {
                // The out target is the shared _license field, so the lock keeps another thread
                // from overwriting it between the call and the return.
                lock (this)
                {
                    ProcessError(swapi.GetLicenseInfo(handle, out _license));
                    return _license;
                }
            }
        }
        public void SetLicense(string filePath)
        {
            ProcessError(swapi.SetLicense(handle, filePath));
        }
        public void RemoveLicense()
        {
            ProcessError(swapi.RemoveLicense(handle));
        }
        public void CheckLicense(string filePath)
        {
            ProcessError(swapi.CheckLicense(handle, filePath));
        }
        public swapi.StorageLimits LicenseLimits(string devicePluginName="")
        {
            swapi.StorageLimits lm;

            // devicePluginName is forwarded exactly as given, including its default.
            ProcessError(swapi.LicenseLimits(handle, devicePluginName, out lm));

            return lm;
        }
        public swapi.NetInterface[] NetInterfaces
        {
            get
            {
                swapi.NativeArray rv;
                ProcessError(swapi.GetNetInterfaces(handle, out rv));
                // GetArray converts the native array into a managed NetInterface array that the
                // caller owns.
                return rv.GetArray<swapi.NetInterface>();
            }
        }
        public bool DefaultACLPolicyMgmt
        {
            get
            {
                bool rv;
                // DefaultACLPolicyMgmt and DefaultACLPolicyIscsi differ only in the AclScope they
                // pass.
                ProcessError(swapi.GetDefaultACLPolicy(handle, swapi.AclScope.Mgmt, out rv));
                return rv;
            }
            set
            {
                ProcessError(swapi.SetDefaultACLPolicy(handle, swapi.AclScope.Mgmt, value));
            }
        }
        public bool DefaultACLPolicyIscsi
        {
            get
            {
                bool rv;
                ProcessError(swapi.GetDefaultACLPolicy(handle, swapi.AclScope.Iscsi, out rv));
                return rv;
            }
            set
            {
                ProcessError(swapi.SetDefaultACLPolicy(handle, swapi.AclScope.Iscsi, value));
            }
        }
        public void AddAclRecord(string name, string[] sources, string[] destinations, swapi.AclScope scope, swapi.AclAction action, int position, string[] targets)
        {
            // Each count is taken from its array's Length, so a null array throws
            // NullReferenceException before swapi is called and an empty one sends 0. Example:
            // sources of two addresses sends a sources count of 2.
            ProcessError(swapi.AddAclRecord(handle, name, sources, (uint)sources.Length, destinations, (uint)destinations.Length,
                                            scope, action, position, targets, (uint)targets.Length));
        }
        public void RemoveAclRecord(string id, swapi.AclScope scope)
        {
            ProcessError(swapi.RemoveAclRecord(handle, id, scope));
        }
        public void UpdateAclRecord(string id, swapi.AclScope scope, string name, string[] sources, string[] destinations, swapi.AclAction action, string[] targets)
        {
            // Unlike AddAclRecord there is no position here; OrderAclRecord changes a record's
            // place.
            ProcessError(swapi.UpdateAclRecord(handle, id, scope, name, sources, (uint)sources.Length, destinations, (uint)destinations.Length, action, targets, (uint)targets.Length));
        }
        public void OrderAclRecord(string id, swapi.AclScope scope, int position = -1)
        {
            // position defaults to -1 and is forwarded unchanged.
            ProcessError(swapi.OrderAclRecord(handle, id, scope, position));
        }
        public void ClearAclRecords(swapi.AclScope scope)
        {
            ProcessError(swapi.ClearAclRecords(handle, scope));
        }
        public swapi.AclRule[] ACLRecordsMgmt
        {
            get
            {
                lock (this)
                {
                    // Each scope has its own field, so reading Mgmt records does not replace the
                    // stored Iscsi records; the two scopes also convert to different element
                    // types.
                    ProcessError(swapi.GetACLRecords(handle, swapi.AclScope.Mgmt, out _ACLRecordsMgmt));
                    return _ACLRecordsMgmt.GetArray<swapi.AclRule>();
                }
            }
        }
        public swapi.AclRuleIscsi[] ACLRecordsIscsi
        {
            get
            {
                lock (this)
                {
                    ProcessError(swapi.GetACLRecords(handle, swapi.AclScope.Iscsi, out _ACLRecordsIscsi));
                    return _ACLRecordsIscsi.GetArray<swapi.AclRuleIscsi>();
                }
            }
        }
        public void AddChap(string target, string nameLocal, string secretLocal, string namePeer = "", string secretPeer = "")
        {
            // Peer name and secret default to empty strings and are forwarded as given.
            ProcessError(swapi.AddChap(handle, target, nameLocal, secretLocal, namePeer, secretPeer));
        }
        public void RemoveChap(string id)
        {
            ProcessError(swapi.RemoveChap(handle, id));
        }
        public swapi.Chap[] Chaps
        {
            get
            {
                swapi.NativeArray chaps;
                ProcessError(swapi.ListChap(handle, out chaps));
                return chaps.GetArray<swapi.Chap>();
            }
        }

        public void SetHaAuthParams(string device, string partner, swapi.AuthType type, string nameLocal = "",
                                    string secretLocal = "", string namePeer = "", string secretPeer = "")
        {
            // Every credential string defaults to empty and is passed with the AuthType unchanged.
            ProcessError(swapi.SetHaAuthParams(handle, device, partner, type, nameLocal, secretLocal, namePeer, secretPeer));
        }
        public swapi.Device[] Devices
        {
            get
            {
                lock (this)
                {
                    ProcessError(swapi.GetDevices(handle, out _devices));
                    // DevicesArray has its own non-generic GetArray, unlike the NativeArray
                    // fields.
                    return _devices.GetArray();
                }
            }
        }

        public swapi.Target[] Targets
        {
            get
            {
                lock (this)
                {
                    ProcessError(swapi.GetTargets(handle, out _targets));
                    return _targets.GetArray<swapi.Target>();
                }
            }
        }
        public swapi.DirItem[] ListDir(string path)
        {
            swapi.NativeArray da;
            ProcessError(swapi.ListDir(handle, path, out da));
            return da.GetArray<swapi.DirItem>();
        }
        public void DeleteFile(string path)
        {
            ProcessError(swapi.DeleteFile(handle, path));
        }
        public swapi.DiskSize GetDiskSize(string path)
        {
            ulong total, free;
            ProcessError(swapi.GetDiskSize(handle, path, out total, out free));
            // The two out values are packed into one DiskSize so callers get total and free from a
            // single call.
            return new swapi.DiskSize { total = total, free = free };
        }
        public swapi.VolumeProps GetDiskProps(string path)
        {
            swapi.VolumeProps vp;
            ProcessError(swapi.GetDiskProps(handle, path, out vp));
            return vp;
        }
        public swapi.Target CreateTarget(string alias, string iqn = null)
        {
            swapi.Target t;
            // iqn defaults to null and is forwarded as is, next to the alias.
            ProcessError(swapi.CreateTarget(handle, alias, iqn, out t));
            return t;
        }
        public string[] GetTargetSessions(string target)
        {
            swapi.NativeArrayStr ss;
            ProcessError(swapi.GetTargetSessions(handle, target, out ss));
            // NativeArrayStr converts directly to string[], one entry per session returned.
            return ss.GetArray();
        }
        public void AttachDevice(string target, string device)
        {
            ProcessError(swapi.TargetAttachDevice(handle, target, device));
        }
        public void DetachDevice(string target, string device)
        {
            ProcessError(swapi.TargetDetachDevice(handle, target, device));
        }
        public void DisconnectInitiator(string target, string iqnInitiator)
        {
            ProcessError(swapi.DisconnectInitiator(handle, target, iqnInitiator));
        }

        public swapi.ImgDevice CreateImageFileDevice(UInt64 size, string name = null, string location = null,
            swapi.SectorSize sector = swapi.SectorSize.Size512, swapi.CacheMode cacheMode = swapi.CacheMode.None, ulong cacheSize = 0,
            string cache2 = null)
        {
            swapi.ImgDevice rv;
            // Defaults forward a 512-byte sector, CacheMode.None, cacheSize 0 and null name,
            // location and cache2.
            ProcessError(swapi.CreateImageFileDevice(handle, size, name, location, sector, cacheMode, cacheSize, cache2, out rv));
            return rv;
        }
        public swapi.VtlDevice CreateVtlDevice(string pattern, string name = null, string location = null, bool fillSlots = true)
        {
            swapi.VtlDevice rv;
            ProcessError(swapi.CreateVtlDevice(handle, pattern, name, location, fillSlots, out rv));
            return rv;
        }
        public void CreateVtlTape(string device, swapi.TapeType type, string barcode = null, string location = null, int count = 1,
                                  ulong sizeInMbs = 100*1024, ulong dataFileSizeMaxInMBs = 1024, bool deduplication = false)
        {
            // Defaults pass count 1, sizeInMbs 100*1024 = 102400 and dataFileSizeMaxInMBs 1024,
            // with deduplication off.
            ProcessError(swapi.CreateVtlTape(handle, device, type, barcode, location, count, sizeInMbs, dataFileSizeMaxInMBs, deduplication));
        }
        public void RemoveVtlTape(string device, string barcode = null, int slot = -1)
        {
            // barcode null and slot -1 are the defaults and are forwarded unchanged; the caller
            // picks which one to set.
            ProcessError(swapi.RemoveVtlTape(handle, device, barcode, slot));
        }
        public void InsertVtlTape(string device, string barcode = null, int slot = -1, string pathDirTapesLocation = null)
        {
            ProcessError(swapi.InsertVtlTape(handle, device, barcode, slot, pathDirTapesLocation));
        }
        public void DeleteVtlTape(string device, string barcode, bool deleteFiles = true, bool forget = false, bool deleteFromCloud = false)
        {
            ProcessError(swapi.DeleteVtlTape(handle, device, barcode, deleteFiles, forget, deleteFromCloud));
        }
        public void WriteProtectVtlTape(string device, string barcode, bool protect = true)
        {
            ProcessError(swapi.WriteProtectVtlTape(handle, device, barcode, protect));
        }
        public swapi.VtlPatterns ListVtlPatterns()
        {
            lock (this)
            {
                ProcessError(swapi.ListVtlPatterns(handle, out _patternsVtl));
                // Returns the struct just stored in _patternsVtl while still holding the lock.
                return _patternsVtl;
            }
        }
        public swapi.ListTapesInfo ListVtlTapes(string device, string path = null, string location=null, bool browseCloud=false)
        {
            lock (this)
            {
                // Every filter argument is forwarded unchanged, and the result lands in _tapesVtl
                // under the lock.
                ProcessError(swapi.ListVtlTapes(handle, device, path, location, browseCloud, out _tapesVtl));
                return _tapesVtl;
            }
        }
        public swapi.ListSlotsInfo ListVtlSlots(string device)
        {
            lock (this)
            {
                ProcessError(swapi.ListVtlSlots(handle, device, out _slotsVtl));
                return _slotsVtl;
            }
        }

        public swapi.HaDevice CreateHaDevice(string storage, string name, string target, swapi.HaNodeType type, swapi.HaFailoverType failover,
            swapi.ChannelsHaPartner[] channels, swapi.HaSettingsSyncJournal settingsSyncJournal, swapi.HaPartnerParams[] @params,
            swapi.HaSyncType syncType, string syncSource = null, swapi.ProgressProc callback = null)
        {
            //array of structures -> array of pointers
            swapi.HaPartnerParams_[] pRv = new swapi.HaPartnerParams_[@params.Length];
            // The uint index is cast to int because C# array indexing takes int.
            for (uint pos = 0; pos < @params.Length; ++pos)
            {                
                pRv[pos] = swapi.Marshal_(@params[(int)pos]); //native part marshaling
            }

            swapi.HaDevice rv;
            // The code is kept in err instead of being checked at once, so the marshaled entries
            // below get freed before any exception is thrown.
            int err = swapi.CreateHaDevice(handle, storage, name, target, type, failover, channels, (uint)channels.Length,
                    settingsSyncJournal, pRv, (uint)pRv.Length, syncType, syncSource, callback, out rv);
            // Frees each entry made by Marshal_ whether or not CreateHaDevice succeeded. Example:
            // three params give three Marshal_ calls and three MarshalFree_ calls, then
            // ProcessError runs.
            foreach (var ptr in pRv)
                swapi.MarshalFree_(ptr);
            ProcessError(err);

            return rv;
        }
        public swapi.HaPartner AddHaPartner(string device, swapi.ChannelsHaPartner[] channelsToNewPartner,
            swapi.HaSettingsSyncJournal settingsSyncJournal, swapi.HaPartnerParams @params)
        {
            // Single-partner form of the marshaling in CreateHaDevice: one Marshal_ before the
            // call and one MarshalFree_ after it.
            swapi.HaPartnerParams_ pParams = swapi.Marshal_(@params);

            swapi.HaPartner rv;
            int err = swapi.AddHaPartner(handle, device, channelsToNewPartner, (uint)channelsToNewPartner.Length, settingsSyncJournal,
                pParams, out rv);
            // Freed before ProcessError, so a failed AddHaPartner still releases pParams.
            swapi.MarshalFree_(pParams);
            ProcessError(err);

            return rv;
        }
        public void RemoveHaPartners(string device, string[] targets, bool removeData)
        {
            // The target count comes from targets.Length, so a null array throws before swapi is
            // called.
            ProcessError(swapi.RemoveHaPartners(handle, device, targets, (uint)targets.Length, removeData));
        }
        public void AddHaPartnerChannel(string device, string iqn, string ip, UInt16 port, swapi.HaChannelType type, ulong priority)
        {
            ProcessError(swapi.AddHaPartnerChannel(handle, device, iqn, ip, port, type, priority));
        }
        public void RemoveHaPartnerChannel(string device, string iqn, string ip, UInt16 port, swapi.HaChannelType type)
        {
            ProcessError(swapi.RemoveHaPartnerChannel(handle, device, iqn, ip, port, type));
        }
        public void RemoveDevice(string name, bool removeData = false, bool force = false)
        {
            // removeData and force both default to false and are forwarded unchanged.
            var err = swapi.RemoveDevice(handle, name, removeData, force);
            ProcessError(err);
        }

        public void RemoveTarget(string name, bool force = false)
        {
            var err = swapi.RemoveTarget(handle, name, force);
            ProcessError(err);
        }

        public void ResizeDevice(string name, UInt64 newSize)
        {
            // newSize is passed without any check against the current size.
            var err = swapi.ResizeDevice(handle, name, newSize);
            ProcessError(err);
        }

        public void ModifySettingsSyncJournal(string device, swapi.TypeSyncJournal typeJournal, swapi.TypeSyncStrategy typeStrategy, string[] pathes, uint count)
        {
            // count is supplied by the caller and forwarded separately, not taken from
            // pathes.Length, and nothing here compares the two.
            ProcessError(swapi.ModifySettingsSyncJournal(handle, device, typeJournal, typeStrategy, pathes, count));
        }
        public void SwitchMaintenanceMode(string device, bool on, bool force, out UInt64 idCmd)
        {
            // The idCmd returned here is the id IsCompletedSwitchMaintenanceMode expects for the
            // same device.
            ProcessError(swapi.SwitchMaintenanceMode(handle, device, on, force, out idCmd));
        }

        public void IsCompletedSwitchMaintenanceMode(string device, UInt64 idCmd, out bool completed)
        {
            // The result comes back through out completed, and is only set on a successful call
            // since ProcessError throws otherwise.
            ProcessError(swapi.IsCompletedSwitchMaintenanceMode(handle, device, idCmd, out completed));
        }
        public void SetSyncPriority(string device, UInt32 syncShareInPercentage)
        {
            // The percentage is forwarded with no range check in this method.
            ProcessError(swapi.SetSyncPriority(handle, device, syncShareInPercentage));
        }
        public void MarkSynchronized(string device)
        {
            ProcessError(swapi.MarkSynchronized(handle, device));
        }
        public string GetDeviceParam(string name, string param)
        {
            string rv;
            // Returns one parameter value by name as a string, whatever its type on the server
            // side.
            ProcessError(swapi.GetDeviceParam(handle, name, param, out rv));
            return rv;
        }
        public swapi.HaPartner[] GetHaPartners(string device)
        {
            lock (this)
            {
                // The partners array is stored in _partnersHa under the lock and converted before
                // the lock is released.
                ProcessError(swapi.GetHaPartners(handle, device, out _partnersHa));
                return _partnersHa.GetArray<swapi.HaPartner>();
            }
        }
        public void SyncHaDevice(string device, swapi.HaSyncType type, string source)
        {
            // type and source are forwarded unchanged, as CreateHaDevice does with syncType and
            // syncSource.
            ProcessError(swapi.SyncHaDevice(handle, device, type, source));
        }
    }
}
