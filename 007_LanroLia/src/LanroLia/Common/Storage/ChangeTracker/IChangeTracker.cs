namespace LanroLia.Common.Storage.ChangeTracker
{
    /// <summary>
    /// Tracks the changes of a storage it is bound to (see the storages' BindChangeTracker).
    /// </summary>
    public interface IChangeTracker
    {
    }
}
