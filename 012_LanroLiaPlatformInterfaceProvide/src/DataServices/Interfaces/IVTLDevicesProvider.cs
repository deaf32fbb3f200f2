/*
 * Declares management of virtual tape library devices: listing devices per node, creating and
 * deleting devices, and adding, moving, write-protecting and deleting tapes, with each change
 * returned as an asynchronous result.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IVTLDevicesProvider
    {
        IEnumerable<VTLDeviceModel> GetVTLDevices(string nodeId);
        AsyncOperationResult CreateVTLDevice(CreateVTLDeviceParams createVTLDeviceParams);
        /// <summary>
        /// Adding tapes and deleting a device take the device id as a separate argument alongside
        /// their parameters.
        /// </summary>
        AsyncOperationResult AddVtlTape(string vtlId, AddVTLTapeParams addVTLTapeParams);
        AsyncOperationResult DeleteVTLDevice(string vtlId, DeleteVTLDeviceParams deleteVTLDeviceParams);
        AsyncOperationResult WriteProtectOfTapes(WriteProtectTapeParams writeProtectTapeParams);
        AsyncOperationResult MoveTapes(MoveVTLTapeParams moveVTLTapeParams);
        AsyncOperationResult DeleteVtlTapes(DeleteVtlTapesParams deleteTapesParams);
    }
}
