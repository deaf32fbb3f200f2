/*
 * Lists virtual tape library devices and submits tape operations through the base class's command
 * execution. Reads run the "GetVTLDevices" get command and map the DTOs to models. Each write
 * builds a Vtl entity descriptor whose name labels the task. It then submits an asynchronous
 * referenced task command with a mapped or hand-built parameter object. CombineWithVtlName
 * prefixes the entity name with the device name, which costs one more device listing per call. The
 * delete-device and add-tape paths also list devices first and throw if the target id is not
 * found.
 */
using LanroLia.Common.Data.Model;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;
using RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage
{
    class VTLDevicesProvider : DataServiceAdapterBase, IVTLDevicesProvider
    {
        public VTLDevicesProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
        }

        public IEnumerable<VTLDeviceModel> GetVTLDevices(string nodeId)
        {
            // A null response or null Items gives an empty sequence, so callers never receive
            // null.
            var data = this.ExecuteGetCommand<DtoList<DtoVTLDevice>>("GetVTLDevices", nodeId)?.Items;
            if (data != null)
            {
                return Mapper.MapItems<VTLDeviceModel>(data);
            }
            else
            {
                return Enumerable.Empty<VTLDeviceModel>();
            }
        }

        /// <summary>
        /// Joins barcodes for entity names, e.g. ["A1","A2"] becomes "A1, A2".
        /// </summary>
        private const string EntityDelimiter = ", ";

        public AsyncOperationResult CreateVTLDevice(CreateVTLDeviceParams createVTLDeviceParams)
        {
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = createVTLDeviceParams.NodeId, EntityTypeInfo = VSACommandEntityType.Vtl, EntityName = createVTLDeviceParams.VtlDeviceName };
            // The entity takes the requested device name, because the device does not exist yet to
            // be looked up.
            var res = this.ExecuteReferencedTaskCommand("CreateVTLDevice", "CREATE_VTL_DEVICE", entity, Mapper.Map<DtoCreateVTLDeviceParams>(createVTLDeviceParams));

            return res;
        }

        public AsyncOperationResult WriteProtectOfTapes(WriteProtectTapeParams writeProtectTapeParams)
        {
            var entityName = CombineWithVtlName(writeProtectTapeParams.NodeId, writeProtectTapeParams.VtlId, string.Join(EntityDelimiter, writeProtectTapeParams.Barcodes));
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = writeProtectTapeParams.NodeId, EntityTypeInfo = VSACommandEntityType.Vtl, EntityName = entityName };
            // More than one barcode selects the plural command id; zero or one selects the
            // singular id.
            var commandId = writeProtectTapeParams.Barcodes.Count > 1 ? "CHANGE_WRITE_PROTECT_TAPES" : "CHANGE_WRITE_PROTECT_TAPE";
            
            var res = this.ExecuteReferencedTaskCommand("ChangeWriteProtectOfTape", commandId, entity, Mapper.Map<DtoWriteProtectTapeParams>(writeProtectTapeParams));
            return res;
        }

        public AsyncOperationResult DeleteVTLDevice(string vtlId, DeleteVTLDeviceParams deleteVTLDeviceParams)
        {
            // ToList never returns null, so the check below is only an emptiness test.
            var devices = this.GetVTLDevices(deleteVTLDeviceParams.NodeId).ToList();
            if (devices?.Count == 0)
            {
                throw new Exception("Vtl Devices is empty");
            }
            // An empty list and an unknown id both throw a plain Exception before any command is
            // sent.
            var vtlDevice = devices.FirstOrDefault(x => x.Id == vtlId);
            if (vtlDevice == null)
            {
                throw new Exception("Vtl Device is empty");
            }
            // The request carries only the id, so the entity name comes from the device just
            // found.
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = deleteVTLDeviceParams.NodeId, EntityTypeInfo = VSACommandEntityType.Vtl, EntityName = vtlDevice.Name };
            // Built by hand rather than mapped, to join the vtlId argument with the node id and
            // the RemoveData flag from the parameters.
            var p = new DtoDeleteVTLDeviceParams { NodeId = deleteVTLDeviceParams.NodeId, VtlId = vtlId, RemoveData = deleteVTLDeviceParams.RemoveData };

            var res = this.ExecuteReferencedTaskCommand("DeleteVTLDevice", "DELETE_VTL_DEVICE", entity, p);
            return res;
        }

        public AsyncOperationResult AddVtlTape(string vtlId, AddVTLTapeParams addVTLTapeParams)
        {
            // Get the VtlDevice
            var devices = this.GetVTLDevices(string.Empty).ToList();
            // An empty list and an unmatched id both throw before the task is submitted.
            if (devices?.Count == 0)
            {
                throw new Exception("Vtl Devices is empty");
            }
            var vtlDevice = devices.FirstOrDefault(x => x.Id == vtlId);
            if (vtlDevice == null)
            {
                throw new Exception("Vtl Device is empty");
            }
            // The entity id is the found device's node, not a value from the parameters. With
            // device name "Lib1", the name becomes "Lib1: " followed by the LTO generation text.
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = vtlDevice.NodeId, EntityTypeInfo = VSACommandEntityType.Vtl, EntityName = CombineWithVtlName(string.Empty, vtlId, addVTLTapeParams.LTOGeneration.ToString()) };
            // More than one tape selects the plural command id.
            var commandId = addVTLTapeParams.NumberOfTapes > 1 ? "ADD_VTL_TAPES" : "ADD_VTL_TAPE";

            // This overload also passes the vtl id and the device's node id along with the mapped
            // parameters.
            var res = this.ExecuteReferencedTaskCommand("CreateVTLTape", commandId, entity, vtlId, vtlDevice.NodeId, Mapper.Map<DtoAddVTLTapeParams>(addVTLTapeParams));
            return res;
        }

        public AsyncOperationResult MoveTapes(MoveVTLTapeParams moveVTLTapeParams)
        {
            var entityName = CombineWithVtlName(moveVTLTapeParams.NodeId, moveVTLTapeParams.VtlId, string.Join(EntityDelimiter, moveVTLTapeParams.Barcodes));
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = moveVTLTapeParams.NodeId, EntityTypeInfo = VSACommandEntityType.Vtl, EntityName = entityName };
            // Same singular and plural choice as for write protection.
            var commandId = moveVTLTapeParams.Barcodes.Count > 1 ? "MOVE_VTL_TAPES" : "MOVE_VTL_TAPE";

            var res = this.ExecuteReferencedTaskCommand("MoveVTLTape", commandId, entity, Mapper.Map<DtoMoveVTLTapeParams>(moveVTLTapeParams));
            return res;
        }

        public AsyncOperationResult DeleteVtlTapes(DeleteVtlTapesParams deleteTapesParams)
        {
            var entityName = CombineWithVtlName(deleteTapesParams.NodeId, deleteTapesParams.VtlId, string.Join(EntityDelimiter, deleteTapesParams.Barcodes));
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = deleteTapesParams.NodeId, EntityTypeInfo = VSACommandEntityType.Vtl, EntityName = entityName };
            var commandId = deleteTapesParams.Barcodes.Count > 1 ? "DELETE_VTL_TAPES" : "DELETE_VTL_TAPE";

            var res = this.ExecuteReferencedTaskCommand("DeleteVtlTapes", commandId, entity, Mapper.Map<DtoDeleteVtlTapesParams>(deleteTapesParams));
            return res;
        }

        private string CombineWithVtlName(string nodeId, string vtlId, string entityName)
        {
            // Lists devices for the node and takes the name of the first device whose id matches.
            var vtl = GetVTLDevices(nodeId)?.FirstOrDefault(x => x.Id == vtlId)?.Name;
            // An unknown id or an empty device name leaves the entity name unchanged.
            if (string.IsNullOrEmpty(vtl))
            {
                return entityName;
            }

            // Example: device "Lib1" and entity "A1, A2" give "Lib1: A1, A2".
            return $"{vtl}{": "}{entityName}";
        }
    }
}
