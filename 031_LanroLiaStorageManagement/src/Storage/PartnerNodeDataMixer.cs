using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.Log;
using NLog;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// Gathers one kind of data from every node into one list; a node that fails is left out and logged.
    /// </summary>
    public class PartnerNodeDataMixer<TData, TNode>
    {
        private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly Func<TNode, IEnumerable<TData>> _getData;

        public PartnerNodeDataMixer(Func<TNode, IEnumerable<TData>> getData)
        {
            _getData = getData;
        }

        public IEnumerable<TData> MixData(IEnumerable<TNode> nodes)
        {
            var result = new List<TData>();
            foreach (var node in nodes)
            {
                try
                {
                    result.AddRange(_getData(node) ?? Array.Empty<TData>());
                }
                catch (Exception ex)
                {
                    _logger.Warn($"No data from node '{node}': {ex.Message}");
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Gathers one kind of data from every node at once into one list; a node that fails is left out and logged.
    /// </summary>
    public class PartnerNodeDataMixerAsync<TData, TNode>
    {
        private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly Func<TNode, Task<IEnumerable<TData>>> _getData;

        public PartnerNodeDataMixerAsync(Func<TNode, Task<IEnumerable<TData>>> getData)
        {
            _getData = getData;
        }

        public async Task<IEnumerable<TData>> MixDataAsync(IEnumerable<TNode> nodes)
        {
            var result = new List<TData>();
            foreach (var node in nodes)
            {
                try
                {
                    result.AddRange(await _getData(node) ?? Array.Empty<TData>());
                }
                catch (Exception ex)
                {
                    _logger.Warn($"No data from node '{NodeName(node)}': {ex.Message}");
                }
            }
            return result;
        }

        protected virtual string NodeName(TNode node) => node?.ToString();
    }
}
