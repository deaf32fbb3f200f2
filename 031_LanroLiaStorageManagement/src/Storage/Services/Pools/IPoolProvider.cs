/*
 * Asynchronously fetches the storage pools of the node named by nodeId, using the given command
 * context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.Services.Pools
{
	public interface IPoolProvider
	{
		public Task<List<ApplianceStoragePool>> GetStoragePools(string nodeId, ICommandContext context);
	}
}
