/*
 * Carries one export run's outcome: a success flag, a message for the log, and the number of
 * records handled, which Export returns as zero on every failure.
 */
namespace SmartcardImporter.Model
{
    //Dataclass
    public class ProcessExportResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }

        public int RecordCount { get; set; }

        public ProcessExportResult(bool isSuccess, string message, int recordCount)
        {
            this.IsSuccess = isSuccess;
            this.Message = message;
            this.RecordCount = recordCount;
        }
    }
}
