/*
 * The object is passed by ref, so an implementer can modify it or replace it entirely.
 */
namespace LanroLia.Storage.Management.Storage
{
    internal interface IObjectDataHandler<T>
    {
        void HandleAdditionalProperties(ref T objectData);
    }
}
