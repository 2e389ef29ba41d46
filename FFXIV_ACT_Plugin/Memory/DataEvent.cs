using System.Threading;
using FFXIV_ACT_Plugin.Logfile;

namespace FFXIV_ACT_Plugin.Memory
{
    /// <summary>
    /// Hands each line the plug-in writes to the subscribers of DataSubscription, numbered in the
    /// order the lines are written.
    /// </summary>
    public class DataEvent
    {
        private readonly DataSubscription _dataSubscription;
        private int _sequence;

        public DataEvent(DataSubscription dataSubscription)
        {
            _dataSubscription = dataSubscription;
        }

        public void OnParsedLogLine(LogMessageType messageType, string line)
        {
            _dataSubscription.OnParsedLogLine((uint)Interlocked.Increment(ref _sequence), (int)messageType, line);
        }
    }
}
