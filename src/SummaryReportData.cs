/*
 * Holds three counters for a summary report: migration successes, migration errors and verified
 * successes.
 */
namespace Belveza.ECM.Migration.Common
{
    public class SummaryReportData
    {
        public long MigrationSuccessCount { get; set; }
        public long MigrationErrorCount { get; set; }
        public long VerifiedSuccessCount { get; set; }
    }
}
