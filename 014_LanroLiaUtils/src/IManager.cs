namespace LanroLia.Utils;

/// <summary>
/// A manager that is initialized with data of the given type and can be reset.
/// </summary>
public interface IManager<in TInitType> where TInitType : class
{
    void Initialize(TInitType data = null);

    void Reset();
}
