/*
 * Hypervisor kinds that can be reported; Unknown covers any host not detected or not matched.
 */
namespace LanroLia.Common.Appliance;

public enum HypervisorType
{
	Unknown,
	VMware, 
	HyperV,
	Kvm
}
