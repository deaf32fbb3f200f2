/*
 * Builds a pool summary from one name used as both id and name.
 */
namespace LanroLia.Storage.Management.DTO
{
    public class PoolSummary
    {
        #region Props

        public string Id { get; }

        public string Name { get; }

        public string FullName { get; }

        #endregion

        public PoolSummary(string name)
        {
            Id = name;
            Name = name;
            // For example, name md0 gives /dev/md0.
            FullName = "/dev/" + name;
        }
    }
}
