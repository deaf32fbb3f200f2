/*
 * Event data that carries one added object of type T for change-tracker notifications.
 */
namespace LanroLia.Common.Storage.ChangeTracker
{
    public class ObjectAddedEventArgs<T> : ChangeTrackerEventArgs
    {
        public T AddedObject { get; set; }

        /// <summary>
        /// Leaves AddedObject at default(T) until it is set.
        /// </summary>
        public ObjectAddedEventArgs() { }
        public ObjectAddedEventArgs(T addedObject) : base()
        {
            AddedObject = addedObject;
        }
    }
}
