/*
 * Reports whether a DtoTask's text status names a finished task.
 */
namespace LanroLia.Common.DTO;

public static class DtoTaskExtensions
{
    public static bool IsCompleted(this DtoTask? task)
    {
        // A null task or null Status yields false; matching ignores case, so "faulted" also
        // counts.
        return task?.Status?.Equals("RanToCompletion", StringComparison.InvariantCultureIgnoreCase) == true 
               || task?.Status?.Equals("Canceled", StringComparison.InvariantCultureIgnoreCase) == true
               || task?.Status?.Equals("Faulted", StringComparison.InvariantCultureIgnoreCase) == true;
    }
}
