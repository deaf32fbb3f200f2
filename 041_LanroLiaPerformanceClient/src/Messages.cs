/*
 * Message texts for the errors PerformanceClient logs and throws. Entries with {0} are composite
 * format strings that string.Format fills with a name, e.g. FailedToInitialize with
 * PerformanceClient.
 */
namespace LanroLia.Performance.Client;

internal static class Messages
{
    internal static class Error
    {
        public const string FailedToInitialize = "Failed to initialize {0}";
        public const string ParameterNotValid = "Parameter '{0}' can not be null or empty";
        public const string FailedToSaveMetrics = "Failed to save metrics";
        public const string FailedToGetMetrics = "Failed to get metrics";
        public const string InvalidStartDate = "Start date cannot be less than 0";
        public const string InvalidFinishDate = "Finish date cannot be less than 0";
        public const string FinishDateLessStartDate = "Finish date cannot be less than start date";
    }
}
