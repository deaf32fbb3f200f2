/*
 * Volume transports: TCP is zero and RDMA is one.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;

public enum DtoTransportType
{
    TCP = 0,
    RDMA = 1,
}
