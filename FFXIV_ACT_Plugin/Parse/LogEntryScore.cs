/*
 * Plain data record pairing a log entry with a related entry, a decimal score and an integer time
 * offset.
 */
namespace FFXIV_ACT_Plugin.Parse
{
    public class LogEntryScore
    {
        public decimal Score;
        public LogEntry entry;
        public LogEntry relatedEntry;
        public int TimeOffset;
    }
}
