using System.Collections.Generic;

namespace Win32
{
    /// <summary>
    /// Result of one WinSAT assessment: its score (null when WinSAT gave none), the metrics as
    /// "name: value units" lines, the run time and how the run ended.
    /// </summary>
    public class WinsatInfo
    {
        public string Name { get; set; }
        public double? Score { get; set; }
        public List<string> Metrics { get; set; }
        public string ExecutionTime { get; set; }
        public string CompletionStatus { get; set; }
    }
}
