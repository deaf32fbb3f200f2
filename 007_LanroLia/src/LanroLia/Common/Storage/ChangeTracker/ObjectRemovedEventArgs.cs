/*
 * Event data that carries one removed object of type T for change-tracker notifications.
 */
namespace LanroLia.Common.Storage.ChangeTracker
{
    public class ObjectRemovedEventArgs<T> : ChangeTrackerEventArgs
    {
        public T RemovedObject { get; set; }

        /// <summary>
        /// Leaves RemovedObject at default(T) until it is set.
        /// </summary>
        public ObjectRemovedEventArgs() { }
        public ObjectRemovedEventArgs(T removedObject) : base()
        {
            RemovedObject = removedObject;
        }
    }
}
