/*
 * Event data that pairs an updated object with an optional snapshot of its previous state.
 */
namespace LanroLia.Common.Storage.ChangeTracker
{
    public class ObjectUpdatedEventArgs<T> : ChangeTrackerEventArgs where T : class
    {
        public T UpdatedObject { get; set; }
        public T OldState { get; set; }

        public ObjectUpdatedEventArgs() { }
        /// <summary>
        /// OldState stays null when no previous snapshot is passed.
        /// </summary>
        public ObjectUpdatedEventArgs(T updatedObject, T? oldState = null) : base()
        {
            UpdatedObject = updatedObject;
            OldState = oldState;
        }
    }
}
