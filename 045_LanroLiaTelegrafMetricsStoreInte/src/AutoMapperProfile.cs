/*
 * Registers one AutoMapper conversion that builds the performance client's internal metric DTO
 * from a TelegrafMetric by copying its timestamp, tags and fields.
 */
using AutoMapper;
using System.Collections;
using System.Collections.Generic;
using LanroLia.Performance.Client.DTO;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider
{
    public sealed class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            CreateMap<TelegrafMetric, DtoMetricInternal>()
                .ConvertUsing((m, _) => new DtoMetricInternal
                {
                    TimeStamp = m.Timestamp,
                    Tags = (IDictionary)m.Tags,
                    Fields = (IDictionary)(Dictionary<string, object>)m.Fields
                });
        }
    }
}
