using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime;
using System.Text;

namespace LanroLia.Common.Log.Internal;

/// <summary>
/// Represents the log header caption builder.
/// </summary>
internal sealed class LogHeaderBuilder
{
    private StringBuilder? _sb;
    private string? _delimiter;

    /// <summary>
    /// Fills the log header caption with information of app and environment.
    /// </summary>
    /// <param name="sb">The string builder to fill.</param>
    public void Fill(StringBuilder sb, string delimiter)
    {
        _sb = sb;
        _delimiter = delimiter;

        // Each section catches its own errors, so one failing probe does not stop the later
        // sections.
        AddSectionSafe("Assembly", AddAssemblyInfo);
        AddSectionSafe("Environment", AddEnvironmentInfo);
        AddSectionSafe("Process", AddProcessInfo);
        AddSectionSafe("GC", AddGCInfo);
        AddSectionSafe("Culture", AddCultureInfo);
        AddSectionSafe("DateTime", AddDateTimeInfo);
        // Last section gets no closing delimiter, because BuildLogHeader appends the final one.
        AddSectionSafe("Network", AddNetworkInfo, true);
    }

    /// <summary>
    /// Adds new section to header caption safely.
    /// </summary>
    /// <param name="name">The section name.</param>
    /// <param name="fillInfo">An action to fill section info.</param>
    /// <param name="isLast">True if the section is last; otherwise False.</param>
    private void AddSectionSafe(string name, Action fillInfo, bool isLast = false)
    {
        StartSection(name);

        try
        {
            fillInfo();
        }
        catch (Exception exc)
        {
            AddError(exc);
        }

        // Runs after the catch, so a failed section is still closed.
        if (!isLast)
        {
            EndSection();
        }
    }

    /// <summary>
    /// Add assembly properties.
    /// </summary>
    private void AddAssemblyInfo()
    {
        // GetEntryAssembly can be null in some hosts; the resulting exception is caught by
        // AddSectionSafe.
        Assembly assembly = Assembly.GetEntryAssembly()!;
        FileVersionInfo version = FileVersionInfo.GetVersionInfo(assembly.Location);

        AddProperty(nameof(Assembly.FullName), assembly.FullName!);
        AddProperty(nameof(AssemblyName.Version), assembly.GetName().Version!);
        AddProperty(nameof(version.FileVersion), version.FileVersion!);
        AddProperty(nameof(version.ProductVersion), version.ProductVersion!);
        AddProperty(nameof(Assembly.Location), assembly.Location);
        // Constant text; it does not detect the real build configuration.
        AddProperty("Build", "RELEASE");
    }

    /// <summary>
    /// Add environment properties.
    /// </summary>
    private void AddEnvironmentInfo()
    {
        AddProperty(nameof(Environment.UserName), Environment.UserName);
        AddProperty(nameof(Environment.UserDomainName), Environment.UserDomainName);
        AddProperty(nameof(Environment.MachineName), Environment.MachineName);
        AddProperty(nameof(Environment.CurrentDirectory), Environment.CurrentDirectory);
        AddProperty(nameof(Environment.SystemDirectory), Environment.SystemDirectory);
        AddProperty(nameof(Environment.Version), Environment.Version);
        AddProperty(nameof(Environment.OSVersion), Environment.OSVersion);
        AddProperty(nameof(Environment.Is64BitProcess), Environment.Is64BitProcess);
        AddProperty(nameof(Environment.Is64BitOperatingSystem), Environment.Is64BitOperatingSystem);
        AddProperty(nameof(Environment.ProcessorCount), Environment.ProcessorCount);
        AddProperty(nameof(System.Runtime.InteropServices.RuntimeInformation.OSArchitecture), System.Runtime.InteropServices.RuntimeInformation.OSArchitecture);
        AddProperty(nameof(System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture), System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture);
        // Skips the first element, which is the program path.
        AddProperty("CommandLineArgs", CollectionToString(Environment.GetCommandLineArgs().Skip(1)));
    }

    /// <summary>
    /// Add current process properties.
    /// </summary>
    private void AddProcessInfo()
    {
        Process currProc = Process.GetCurrentProcess();

        AddProperty(nameof(currProc.Id), currProc.Id);
        AddProperty(nameof(currProc.SessionId), currProc.SessionId);
        // StartTime is local time, written in the round-trip format.
        AddProperty(nameof(currProc.StartTime), currProc.StartTime.ToString("O"));
    }

    /// <summary>
    /// Add GC properties.
    /// </summary>
    private void AddGCInfo()
    {
        AddProperty(nameof(GCSettings.IsServerGC), GCSettings.IsServerGC);
        AddProperty("GCLatencyMode", GCSettings.LatencyMode);
        AddProperty("GCLargeObjectHeapCompactionMode", GCSettings.LargeObjectHeapCompactionMode);
    }

    /// <summary>
    /// Add culture info.
    /// </summary>
    private void AddCultureInfo()
    {
        AddProperty(nameof(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        AddProperty(nameof(CultureInfo.CurrentUICulture), CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Add datetime info.
    /// </summary>
    private void AddDateTimeInfo()
    {
        AddProperty("Now", DateTime.Now.ToString("O"));
        AddProperty("UtcNow", DateTime.UtcNow.ToString("O"));
        AddProperty("IsDaylightSavingTime", DateTime.Now.IsDaylightSavingTime());
        AddProperty("LocalTimeZone", TimeZoneInfo.Local);
        AddProperty(nameof(TimeZoneInfo.BaseUtcOffset), TimeZoneInfo.Local.BaseUtcOffset);
    }

    /// <summary>
    /// Add network info.
    /// </summary>
    private void AddNetworkInfo()
    {
        int count = 1;
        IPGlobalProperties p = IPGlobalProperties.GetIPGlobalProperties();
        // Loopback interfaces are left out of both the count and the list.
        NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces().Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback).ToArray();

        AddProperty(nameof(IPGlobalProperties.HostName), p.HostName);
        AddProperty(nameof(IPGlobalProperties.DomainName), p.DomainName);
        AddProperty("NetBiosNodeType", p.NodeType);
        AddProperty("NetworkInterfacesCount", interfaces.Length);

        foreach (NetworkInterface networkInterface in interfaces)
        {
            // Numbered from 1. The interface sections share the last section and have no
            // separators between them.
            StartSection($"NetworkInterfaces.{count++}");

            try
            {
                AddNetworkInterfaceInfo(networkInterface);
            }
            catch (Exception exc)
            {
                AddError(exc);
            }
        }
    }

    /// <summary>
    /// Add network interface info.
    /// </summary>
    private void AddNetworkInterfaceInfo(NetworkInterface ni)
    {
        AddProperty(nameof(NetworkInterface.Id), ni.Id);
        AddProperty(nameof(NetworkInterface.Name), ni.Name);
        AddProperty(nameof(NetworkInterface.Description), ni.Description);
        AddProperty(nameof(NetworkInterface.OperationalStatus), ni.OperationalStatus);
        AddProperty(nameof(NetworkInterface.NetworkInterfaceType), ni.NetworkInterfaceType);
        AddProperty(nameof(NetworkInterface.Speed), ni.Speed);
        AddProperty(nameof(NetworkInterface.SupportsMulticast), ni.SupportsMulticast);
        // Names are hard-coded where no matching member name exists to pass to nameof.
        AddProperty("PhysicalAddress", ni.GetPhysicalAddress());

        IPInterfaceProperties p = ni.GetIPProperties();
        AddProperty(nameof(p.UnicastAddresses), CollectionToString(p.UnicastAddresses.Select(i => i.Address)));
        AddProperty(nameof(p.GatewayAddresses), CollectionToString(p.GatewayAddresses.Select(i => i.Address)));
        AddProperty(nameof(p.DnsAddresses), CollectionToString(p.DnsAddresses));
    }

    /// <summary>
    /// Add logger info.
    /// </summary>
#pragma warning disable CC0091 // Method can be made static
#pragma warning disable CC0060 // Method is not static
#pragma warning disable CC0057 // Unused parameters
    private void AddLoggerInfo()
#pragma warning restore CC0057 // Unused parameters
#pragma warning restore CC0060 // Method is not static
#pragma warning restore CC0091 // Method can be made static
    {

    }

    /// <summary>
    /// Add error.
    /// </summary>
    private void AddError(Exception exc)
    {
        _sb!.Append("Message:").AppendLine(exc.Message);
        _sb.AppendLine("StackTrace:").AppendLine(exc.StackTrace);
    }

    /// <summary>
    /// Add new EOL sequence.
    /// </summary>
    private void AppendLine()
    {
        _sb!.AppendLine();
    }

    /// <summary>
    /// Add section delimiter.
    /// </summary>
    /// <param name="newLine">True if header builder's string builder should append new line; otherwise False.</param>
    private void AddSectionSeparator(bool newLine = true)
    {
        if (newLine)
        {
            _sb!.AppendLine(_delimiter);
        }
        else
        {
            _sb!.Append(_delimiter);
        }
    }

    /// <summary>
    /// Add section header.
    /// </summary>
    private void StartSection(string name)
    {
        _sb!.AppendLine($"[{name}]");
    }

    /// <summary>
    /// Add section footer.
    /// </summary>
    private void EndSection()
    {
        AddSectionSeparator();
    }

    /// <summary>
    /// Add property with name and value.
    /// </summary>
    /// <param name="k">The property name.</param>
    /// <param name="v">The property value.</param>
    private void AddProperty(string k, object v)
    {
        // The value is formatted with the current culture's ToString; a null value gives an empty
        // text.
        _sb!.AppendLine($"{k}: {v}");
    }

    /// <summary>
    /// Convert input collection to collection items separated by comma. E.g. collItem1, collItem2, ..., collItemN
    /// </summary>
    private static string CollectionToString<T>(IEnumerable<T> collection)
    {
        // Each item is quoted, e.g. ["a","b"] becomes "a", "b"; an empty collection gives an empty
        // string.
        return string.Join(", ", collection.Select(i => $"\"{i}\""));
    }
}
