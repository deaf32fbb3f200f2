/*
 * Connection state of an appliance; Offline is zero, so an unset status reads as Offline.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using System;

[Serializable]
public enum DtoApplianceStatus
{
    Offline,
    Online,
    LimitedConnectivity
}
