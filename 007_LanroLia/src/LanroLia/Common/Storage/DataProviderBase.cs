namespace LanroLia.Common.Storage
{
    /// <summary>
    /// Provides one object of type T. The base keeps it in memory, starting from <see cref="GetDefaultObject"/>;
    /// subclasses that persist it override GetObject, SetObject and RemoveObject.
    /// </summary>
    public abstract class DataProviderBase<T> : IObjectProvider<T> where T : class
    {
        private T _object;

        protected DataProviderBase()
        {
        }

        protected DataProviderBase(IPersistStorage persistStorage)
        {
            PersistStorage = persistStorage;
        }

        /// <summary>
        /// The storage given to the constructor, if any.
        /// </summary>
        protected IPersistStorage PersistStorage { get; }

        public virtual T GetObject()
        {
            return _object ??= GetDefaultObject();
        }

        public virtual void SetObject(T obj)
        {
            _object = obj;
        }

        public virtual void RemoveObject(T obj)
        {
            _object = null;
        }

        protected virtual T GetDefaultObject()
        {
            return null;
        }

        /// <summary>
        /// The key the object is kept under: the provider's type name.
        /// </summary>
        protected virtual string GetUid()
        {
            return GetType().FullName;
        }
    }
}
