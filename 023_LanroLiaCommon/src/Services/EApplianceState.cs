/*
 * Names the states an appliance moves through around an upgrade.
 */
using LanroLia.Common.Configuration;
using LanroLia.DTO;

namespace LanroLia.Common.Services; 

public enum EApplianceState {
    PreparingForUpgrade,
    WaitingForUpgrade,
    Normal
}
