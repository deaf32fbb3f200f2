/*
 * Detects the host's hypervisor by running virt-what under sudo and mapping its output to a
 * HypervisorType. Windows, exceptions from the command, and empty or unrecognized output all yield
 * Unknown.
 */
using System;
using NLog;
using LanroLia.Utils.Linux;
using System.Runtime.InteropServices;
using LanroLia.Common.Appliance;

namespace LanroLia.Core.Service.ApplianceSettings;

public class VirtualMachineSettings
{
    private const string VirtWhatCommand = "sudo virt-what";
    private ILogger _logger = LogManager.GetCurrentClassLogger();

    public HypervisorType GetHypervisorType()
    {
        _logger.Info("Get hypervisor type");

        // Windows returns Unknown before any shell command is tried.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            _logger.Info("OS Platform is Windows");
            return HypervisorType.Unknown;
        }

        return GetHypervisor();
    }

    private HypervisorType GetHypervisor()
    {
        // Exceptions from the command are logged and turned into Unknown, so callers never receive
        // them.
        try
        {
            string output = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput(VirtWhatCommand);

            return ConvertToHypervisor(output);
        }
        catch (Exception ex)
        {
            _logger.Error($"GetHypervisor failed with error: {ex.Message}");
            _logger.Error($"GetHypervisor failed with error: {ex.StackTrace}");

            return HypervisorType.Unknown;
        }
    }

    private HypervisorType ConvertToHypervisor(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            _logger.Error("Hypervisor type is empty");
            return HypervisorType.Unknown;
        }

        // Stripping newlines lets single-line output such as "kvm\n" match exactly. Multi-line
        // output is joined, so "hyperv\nkvm\n" becomes "hypervkvm" and falls to Unknown. Matching
        // is case-sensitive.
        var res = input.Replace("\n", "");

        switch (res)
        {
            case "vmware":
                return HypervisorType.VMware;

            case "hyperv":
                return HypervisorType.HyperV;

            case "kvm":
                return HypervisorType.Kvm;

            default:
                _logger.Error($"Unknown hypervisor type: ['{res}']");

                return HypervisorType.Unknown;
        }
    }
}
