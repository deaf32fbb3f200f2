/*
 * Declares a single accessor through which callers obtain an IMiveRelClientFactory.
 */
using MiveRel.Service.Client.Common;

namespace LanroLia.Storage.Management.MiveRel
{
    public interface IMiverelClientFactoryProvider
    {
        IMiveRelClientFactory GetMiverelClientFactory();
    }
}
