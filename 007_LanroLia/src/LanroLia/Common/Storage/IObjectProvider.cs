namespace LanroLia.Common.Storage
{
    /// <summary>
    /// Gives and keeps one object of type T (the data providers implement it).
    /// </summary>
    public interface IObjectProvider<T>
    {
        T GetObject();

        void SetObject(T obj);
    }
}
