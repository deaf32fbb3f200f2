using System;
using Microsoft.Extensions.Configuration;

namespace RemoteNodeClient
{
    /// <summary>
    /// How partner nodes are reached (section "PartnerConnection" of the configuration): scheme and
    /// port of their REST service, the service user the nodes use with each other, the address partners reach this
    /// node at (none: the address of the local appliance), and time limits.
    /// The last provider created is the one the client factories use.
    /// </summary>
    public class PartnerConnectionConfigProvider
    {
        private const string SectionName = "PartnerConnection";

        public static PartnerConnectionConfigProvider Current { get; private set; } = new PartnerConnectionConfigProvider(null);

        public string Scheme { get; } = "https";
        public int Port { get; } = 443;
        public string SystemUsername { get; } = "vsa-service";
        public string Address { get; }
        public TimeSpan RequestTimeout { get; } = TimeSpan.FromSeconds(100);
        public TimeSpan TaskTimeout { get; } = TimeSpan.FromMinutes(10);

        public PartnerConnectionConfigProvider(IConfiguration configuration)
        {
            var section = configuration?.GetSection(SectionName);
            if (section != null && section.Exists())
            {
                Scheme = section.GetValue("Scheme", Scheme);
                Port = section.GetValue("Port", Port);
                SystemUsername = section.GetValue("SystemUsername", SystemUsername);
                Address = section.GetValue<string>("Address");
                RequestTimeout = TimeSpan.FromSeconds(section.GetValue("RequestTimeoutSec", RequestTimeout.TotalSeconds));
                TaskTimeout = TimeSpan.FromSeconds(section.GetValue("TaskTimeoutSec", TaskTimeout.TotalSeconds));
            }
            Current = this;
        }

        /// <summary>
        /// An address that names its own port ("10.0.0.2:8443") keeps it.
        /// </summary>
        public Uri GetBaseAddress(string ip)
        {
            var host = ip.Contains(':') && !ip.Contains("]") && ip.IndexOf(':') == ip.LastIndexOf(':') ? ip : $"{ip}:{Port}";
            return new Uri($"{Scheme}://{host}/api/v1/");
        }
    }
}
