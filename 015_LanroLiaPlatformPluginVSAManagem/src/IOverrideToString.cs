namespace LanroLia.Utils
{
    /// <summary>
    /// Marks a type whose ToString gives a readable description of its values (used in logs).
    /// </summary>
    public interface IOverrideToString
    {
        string ToString();
    }
}
