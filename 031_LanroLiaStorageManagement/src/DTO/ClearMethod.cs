/*
 * Ways to clear disk data: none, unmapping, or writing zeroes.
 */
namespace LanroLia.Storage.Management.DTO
{
    public enum ClearMethod
    {
        None,
        Unmap,
        WriteZeroes
    }
}
