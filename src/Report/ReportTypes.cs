/*
 * Selects which kind of report is produced: scores or ratings.
 */
namespace SolriLix.Report
{
    public enum ReportTypes
    {
        Scores, // 0

        Ratings, // 1
    }
}
