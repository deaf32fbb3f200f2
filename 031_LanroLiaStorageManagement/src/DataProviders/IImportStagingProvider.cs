using System.Collections.Generic;
using System.Threading.Tasks;

using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.DataProviders
{
	/// <summary> Staging area for pending SAN pool and volume imports. </summary>
	public interface IImportStagingProvider
	{
		/// <summary>
		/// Stages or refreshes the given set of pool and volume import candidates
		/// into the pending import staging area.
		/// </summary>
		/// <param name="pools">SAN pool records to stage as inactive.</param>
		/// <param name="volumes">SAN volume records to stage as active.</param>
		public Task StageImportAsync(
			IReadOnlyCollection<DtoPersistStoragePool> pools,
			IReadOnlyCollection<DtoPersistStorageVolume> volumes);

		/// <summary>
		/// Returns all currently staged pool groups and standalone child volumes.
		/// </summary>
		public Task<IReadOnlyCollection<DtoStagedImport>> GetStagedEntitiesAsync();

		/// <summary>
		/// Applies or updates a staged pool group; activates/converts all child
		/// volumes and discards individually staged volumes listed under removed children.
		/// </summary>
		/// <param name="group">
		/// The group's parent record must already carry user-edited values
		/// (<see cref="DtoPersistStoragePool.IsActive"/>,
		/// <see cref="DtoPersistStoragePool.PoolName"/>). Child entries may carry
		/// an updated <see cref="DtoPersistStorageVolume.ApplianceName"/>.
		/// </param>
		public Task ApplyPoolGroupAsync(StagedImportPoolGroup group);

		/// <summary>
		/// Applies a standalone staged volume: activates the DB record and explicitly
		/// removes it from the staging area.
		/// </summary>
		/// <param name="volume">
		/// Must carry the updated <see cref="DtoPersistStorageVolume.ApplianceName"/>.
		/// </param>
		public Task ApplyVolumeAsync(StagedImportVolume volume);

		/// <summary>Discards a staged entity and removes it from the staging area.</summary>
		public Task DiscardAsync(DtoStagedImport staged, string reason);
	}
}
