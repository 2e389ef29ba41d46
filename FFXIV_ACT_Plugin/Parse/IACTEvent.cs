/*
 * Contract for a handler that consumes parsed log entries one at a time.
 */
namespace FFXIV_ACT_Plugin.Parse
{
	public interface IACTEvent
	{
		void ProcessLogEntry(LogEntry entry);
	}
}
