using LanroLia.Common.Configuration;
using LanroLia.Common.Entities;
using LanroLia.Common.Extensions;
using LanroLia.DTO;
using LanroLia.DTO.Job;

namespace LanroLia.Common.Services; 

/// <summary>
/// The upgrade states an appliance can be in, with Normal meaning no upgrade is under way.
/// </summary>
public enum EApplianceState {
    PreparingForUpgrade,
    WaitingForUpgrade,
    Normal
}
