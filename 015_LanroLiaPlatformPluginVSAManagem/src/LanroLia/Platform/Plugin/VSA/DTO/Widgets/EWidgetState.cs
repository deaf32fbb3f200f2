/*
 * Whether a widget is on; Enabled is zero, so an unset state means enabled.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSA.DTO.Widgets;

public enum EWidgetState 
{
    Enabled = 0,
    Disabled
}
