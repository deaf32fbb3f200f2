/*
 * Manages the virtual tape libraries and their tapes on a node of the storage service. It turns
 * requests into calls on the service client, and it turns the client's state back into transfer
 * objects. A read refreshes the shared storage snapshot, then filters its VTL targets by node.
 * Each change goes through one helper: it runs an action against the node's client on a worker
 * thread, then refreshes the snapshot, so later reads see the change. Tape capacities come from a
 * fixed table keyed by LTO generation. Size text that the service reports is parsed back into
 * bytes.
 */
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.Services.VTL;
using LanroLia.Storage.Management.Types;
using sylerix;

namespace LanroLia.Storage.Management.MiveRel
{
    /// <summary>
    /// VTL libraries and their tapes on the storage service of a node.
    /// </summary>
    internal class MiverelVTLDevicesManagementService : IVTLDevicesManagementService
    {
        /// <summary>
        /// Native capacity of a tape of each LTO generation, in MB.
        /// </summary>
        private static readonly Dictionary<int, ulong> LtoTapeSizeMb = new Dictionary<int, ulong>
        {
            [1] = 100_000, [2] = 200_000, [3] = 400_000, [4] = 800_000,
            [5] = 1_500_000, [6] = 2_500_000, [7] = 6_000_000, [8] = 12_000_000
        };

        /// <summary>
        /// Shared storage object. It holds the cached VTL targets and nodes that the reads and the
        /// DTO mapping use, and every change refreshes it.
        /// </summary>
        private readonly MiveRelStorage _miverelStorage;

        public MiverelVTLDevicesManagementService(MiveRelStorage miverelStorage)
        {
            _miverelStorage = miverelStorage;
        }

        public Task<List<DtoStorageVTLDevice>> GetVTLDevicesAsync(string nodeId, ICommandContext context)
        {
            return Task.Run(() =>
            {
                // Refreshes before filtering so the list reflects current state. The caller's
                // cancel token is used when a context is given; otherwise the refresh cannot be
                // cancelled.
                _miverelStorage.UpdateStorageInfo(context?.CancelToken ?? CancellationToken.None);
                // A null or empty nodeId means every node. Otherwise the node is resolved through
                // GetNode, and its Id is compared with each target's NodeId.
                string id = string.IsNullOrEmpty(nodeId) ? null : _miverelStorage.GetNode(nodeId).Id;
                return _miverelStorage.VTLTargets.Where(t => id == null || t.NodeId == id).Select(ToDto).ToList();
            });
        }

        /// <summary>
        /// The library comes from the service's pattern for the library type's LTO generation, in
        /// the volume given.
        /// </summary>
        public Task CreateVTLDeviceAsync(DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context)
        {
            return Change(createVTLDeviceParams.NodeId, c =>
            {
                // Takes the first service pattern whose text contains "LTO" followed by the
                // numeric value of the library type. For example, a type with value 6 matches a
                // pattern containing "LTO6". If no pattern matches, the request is rejected before
                // the client is called.
                string pattern = c.VtlPatterns.FirstOrDefault(p => p.Contains($"LTO{(int)createVTLDeviceParams.LibraryType}"))
                    ?? throw new InvalidOperationException(Error.ERR_MSG_VTL_WRONG_TAPE_TYPE);
                // The device name is passed for both name arguments. An empty volume id is sent as
                // null.
                c.CreateVtlDevice(pattern, createVTLDeviceParams.VtlDeviceName, createVTLDeviceParams.VtlDeviceName,
                    string.IsNullOrEmpty(createVTLDeviceParams.VolumeId) ? null : createVTLDeviceParams.VolumeId);
            });
        }

        public Task AddVtlTapeAsync(string vtlId, string nodeId, DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context)
        {
            // Checked before any task starts, so this and the next check throw straight to the
            // caller rather than through the returned task.
            if (addVTLTapeParams.NumberOfTapes < 1)
            {
                throw new ArgumentException(Error.ERR_MSG_VTL_TAPES_COUNT_INCORRECTED);
            }

            // Only generations 1 to 8 are accepted. For example, generation 5 gives 1,500,000 MB,
            // which is passed as the size of each new tape.
            if (!LtoTapeSizeMb.TryGetValue(addVTLTapeParams.LTOGeneration, out ulong sizeMb))
            {
                throw new ArgumentException(Error.ERR_MSG_VTL_WRONG_TAPE_TYPE);
            }

            // The generation number is cast directly to the service's tape type enum.
            return Change(nodeId, c => c.CreateVtlTapes(vtlId, (swapi.TapeType)addVTLTapeParams.LTOGeneration, null,
                addVTLTapeParams.NumberOfTapes, sizeMb));
        }

        public Task DeleteVTLDeviceAsync(DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context)
        {
            return Change(deleteVTLDeviceParams.NodeId, c => c.RemoveDevice(deleteVTLDeviceParams.VtlId, deleteVTLDeviceParams.RemoveData));
        }

        public Task WriteProtectOfTapesAsync(DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context)
        {
            // Status On sets write protection on each barcode; any other status clears it.
            return Change(writeProtectTapeParams.NodeId, c => writeProtectTapeParams.Barcodes.ForEach(barcode =>
                c.WriteProtectVtlTape(writeProtectTapeParams.VtlId, barcode, writeProtectTapeParams.Status == DtoStorageWriteProtectTapeEnum.On)));
        }

        /// <summary>
        /// Offline moves the tapes to the shelf, online into the first free slots.
        /// </summary>
        public Task MoveVTLTapesAsync(DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context)
        {
            return Change(moveVTLTapeParams.NodeId, c => moveVTLTapeParams.Barcodes.ForEach(barcode =>
            {
                // Barcodes are handled in list order. An exception on one barcode stops the
                // remaining ones and, through Change, skips the refresh.
                if (moveVTLTapeParams.Destination == DtoStorageVtlTapeShelfTypeEnum.offline)
                    c.MoveVtlTapeToShelf(moveVTLTapeParams.VtlId, barcode);
                else
                    c.MoveVtlTapeToSlot(moveVTLTapeParams.VtlId, barcode, -1);
            }));
        }

        public Task DeleteVtlTapesAsync(DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context)
        {
            return Change(deleteVtlTapesParams.NodeId, c => deleteVtlTapesParams.Barcodes.ForEach(barcode =>
                c.DeleteVtlTape(deleteVtlTapesParams.VtlId, barcode)));
        }

        /// <summary>
        /// Runs the action on the client for the given node, then refreshes the snapshot with no
        /// cancellation. If Execute throws, the refresh does not run and the exception faults the
        /// returned task.
        /// </summary>
        private Task Change(string nodeId, Action<global::MiveRel.Service.Client.SYLERIX.MiveRelClient> action)
        {
            return Task.Run(() =>
            {
                _miverelStorage.Execute(nodeId, action);
                _miverelStorage.UpdateStorageInfo(CancellationToken.None);
            });
        }

        /// <summary>
        /// The node name is looked up for every target. A drive type that is not a defined library
        /// type maps to Unknown. The tape count adds tapes in the library to tapes on the offline
        /// shelf.
        /// </summary>
        private DtoStorageVTLDevice ToDto(WCSWVTLTarget target)
        {
            return new DtoStorageVTLDevice
            {
                Id = target.Id,
                Name = target.Name,
                FilePath = target.TapesPath,
                NodeId = target.NodeId,
                NodeName = _miverelStorage.GetNode(target.NodeId).Name,
                IQN = target.TargetName,
                LibraryType = Enum.IsDefined(typeof(DtoStorageVTLLibraryType), target.DriveType) ? (DtoStorageVTLLibraryType)target.DriveType : DtoStorageVTLLibraryType.Unknown,
                Tapes = target.Tapes.Count + target.OfflineShelf.Count,
                TapesInfo = target.Tapes.Select(ToDto).ToList(),
                OfflineShelves = target.OfflineShelf.Select(ToDto).ToList(),
                Slots = new DtoStorageVTLDeviceSlots { StorageSlots = target.SlotsStorage, AvailableSlots = target.SlotsAvailable }
            };
        }

        /// <summary>
        /// The tape type is parsed from text by enum name, with the fallback value when parsing
        /// fails. Sizes go through Bytes. For example, "1500000 MB" becomes 1500000 &lt;&lt; 20 =
        /// 1,572,864,000,000 bytes, while null or unparseable text gives 0.
        /// </summary>
        private static DtoStorageVTLTape ToDto(WCSWVTLTape tape)
        {
            return new DtoStorageVTLTape
            {
                Barcode = tape.Barcode,
                Location = tape.Location,
                WriteProtected = tape.WriteProtected,
                Type = Enum.TryParse(tape.Type, out DtoVTLTapeType type) ? type : DtoVTLTapeType.Uknown,
                SizeInBytes = Bytes(tape.Size),
                UsedInBytes = Bytes(tape.Used)
            };
        }

        /// <summary>
        /// The service gives tape sizes as text in MB ("1500000 MB").
        /// </summary>
        private static ulong Bytes(string megabytes) => ulong.TryParse(megabytes?.Split(' ')[0], out ulong mb) ? mb << 20 : 0;
    }
}
