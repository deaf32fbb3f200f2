/*
 * Handler that adjusts extra properties on T; the ref parameter lets it replace the value.
 */
namespace LanroLia.Storage.Management.NetworkManagement
{
    public interface IObjectDataHandler<T>
    {
        void HandleAdditionalProperties(ref T objectData);
    }
}
