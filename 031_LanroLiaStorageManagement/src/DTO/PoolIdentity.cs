namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Pool identity data transfer object
    /// </summary>
    public class PoolIdentity
    {
        #region Props

        /// <summary>
        /// Pool id
        /// </summary>
        public string PoolId { get; }

        /// <summary>
        /// Pool name (unique name for each pool, includes numeric id)
        /// </summary>
        public string PoolName { get; }

        /// <summary>
        /// Node operating with pool
        /// </summary>
        public string NodeId { get; }

        #endregion

        #region Ctor

        /// <summary>
        /// With this constructor the id and the name are the same value. For example,
        /// PoolIdentity("md0", n) gives PoolId "md0" and PoolName "md0".
        /// </summary>
        public PoolIdentity(string poolName, string nodeId)
        {
            PoolName = PoolId = poolName;
            NodeId = nodeId;
        }

        /// <summary>
        /// Here the id and the name can differ, so code comparing pools should use PoolId.
        /// </summary>
        public PoolIdentity(string id, string name, string nodeId)
        {
            PoolId = id;
            PoolName = name;
            NodeId = nodeId;
        }

        #endregion
    }
}
