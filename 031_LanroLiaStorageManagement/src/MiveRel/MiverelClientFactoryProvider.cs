using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.SYLERIX;

namespace LanroLia.Storage.Management.MiveRel
{
    /// <summary>
    /// Hands out the client factory that reaches the storage service through its native API.
    /// </summary>
    public class MiverelClientFactoryProvider : IMiverelClientFactoryProvider
    {
        private readonly IMiveRelClientFactory _factory = new MiveRelClientFactory();

        public IMiveRelClientFactory GetMiverelClientFactory() => _factory;
    }
}
