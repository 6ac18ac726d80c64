/*
 * Holds a status message with a numeric progress value, set directly or through the two-argument
 * constructor.
 */
namespace Shared
{
    public class ProgressReport
    {
        public string Message { get; set; }
        public double Progress { get; set; }

        public ProgressReport()
        {
            
        }

        public ProgressReport(string message, double progress)
        {
            Message = message;
            Progress = progress;
        }
    }
}
