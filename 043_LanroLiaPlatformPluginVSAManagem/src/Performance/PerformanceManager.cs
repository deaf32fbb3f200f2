/*
 * Fetches resource-usage statistics from a local performance service over HTTPS and turns them
 * into the plugin's DTO types. GetResourceStatistic checks its inputs and copies the caller's
 * query into the internal PerformanceDataQuery. CreateQuery sends that query to the service and
 * deserializes the JSON reply into NodePerformance. The singleton's mapper, built once in the
 * constructor from AutoMapperProfile, then converts the result to DtoNodePerformance. An empty
 * reply yields null at both levels.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels;
using LanroLia.Utils;
using LanroLia.Utils.Communication;
using RestClient = LanroLia.Utils.RestClient;
using LanroLia.Utils.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    internal class PerformanceManager: Singleton<PerformanceManager>
    {
        private const string _performanceServiceAddress = "127.0.0.1:9543";
        /// <summary>
        /// Filled in order with the service address, the host id and the resource group; for group
        /// cpu the path ends in /hosts/local/resourceMonitor/cpu/query.
        /// </summary>
        private const string _getRecourceEndpoindTemplate = "https://{0}/api/v1/hosts/{1}/resourceMonitor/{2}/query";

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly ComponentsModelMapper _modelMapper;


        private PerformanceManager()
        {
            _modelMapper = new ComponentsModelMapper()
                .BindAllModelMappers(Array.Empty<Type>())
                .BindAutoMappers(new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile<AutoMapperProfile>();
                    // Makes null source lists such as DataHeader or Data map to null rather than
                    // to empty lists.
                    cfg.AllowNullCollections = true;
                }));
        }

        public DtoNodePerformance GetResourceStatistic(string hostId, string resourceGroup, DtoPerformanceDataQuery query)
        {
            if (string.IsNullOrEmpty(resourceGroup))
            {
                throw new ArgumentNullException("Undefined resource id passed.");
            }
            if (query == null)
            {
                throw new ArgumentNullException("Undefined query object passed.");
            }

            // The two query types use different member names, for example FromTimeUtc becomes
            // StartTimeUtc, so the values are copied by hand instead of mapped.
            var internalQuery = new PerformanceDataQuery
            {
                CounterNames = query.CounterNames,
                StartTimeUtc = query.FromTimeUtc,
                EndTimeUtc = query.ToTimeUtc,
                ResourceName = query.ResourceName,
                SamplingFactor = query.SamplingFactor,
                SamplingRange = query.SamplingRange
            };

            hostId = "local"; //Temporarily fix for VSA
            // hostId now holds the value set on the line above, so the caller's hostId never
            // reaches the request URL.
            var internalStats = CreateQuery(hostId, resourceGroup, internalQuery);

            // Null here means the service sent an empty body; it is passed on as null rather than
            // as an empty DTO.
            if (internalStats == null)
            {
                return null;
            }

            var data = _modelMapper.Map<DtoNodePerformance>(internalStats);

            return data;
        }

        private NodePerformance CreateQuery(string hostId, string resourceGroup,
            PerformanceDataQuery query)
        {
            var rawData = RestClient.SendRequest(
                string.Format(_getRecourceEndpoindTemplate, _performanceServiceAddress, hostId, resourceGroup), query,
                (cert, chain, sslPolicyErrors) => true);

            _logger.Debug("Get " + resourceGroup + " statistic completed. Responce: " + rawData);

            if (string.IsNullOrEmpty(rawData))
            {
                return null;
            }

            // Nothing here catches exceptions, so a reply that is not valid JSON throws to the
            // caller.
            return JsonConvert.DeserializeObject<NodePerformance>(rawData);
        }
    }

    internal class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            // NodeName has no source member of the same name, so it is filled from HostGroupName;
            // other members map by matching names, and the nested types use the maps below.
            CreateMap<NodePerformance, DtoNodePerformance>()
                .ForMember(d => d.NodeName, s => s.MapFrom(p => p.HostGroupName));

            CreateMap<PerformanceTimeRange, DtoPerformanceTimeRange>();

            CreateMap<PerformanceDataColumnInfo, DtoPerformanceDataColumnInfo>();

            CreateMap<PerformanceValuesRange, DtoPerformanceValuesRange>();

            CreateMap<PerformanceRecord, DtoPerformanceRecord>();
        }
    }
}
