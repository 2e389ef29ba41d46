using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory.Models.Global;

namespace FFXIV_ACT_Plugin.Memory
{
    /// <summary>
    /// Each pass reads the chat entries added to the client's chat log since the last pass and
    /// writes each as a LogLine line and a DataSubscription.LogLine event. The length array holds,
    /// per entry, the offset in the message array where the entry ends; an entry is a
    /// LogDetailStruct, then the speaker and the text, split by the first 0x1F byte.
    /// </summary>
    public class ScanLogBuffer : SubsystemBase
    {
        private readonly ReadMemory _readMemory;
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;
        private readonly DataSubscription _dataSubscription;
        private readonly LogHeader _logHeader = new LogHeader();

        public ScanLogBuffer(ReadMemory readMemory, ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, DataSubscription dataSubscription)
        {
            _readMemory = readMemory;
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
            _dataSubscription = dataSubscription;
        }

        internal override void Run()
        {
            while (!Abort)
            {
                try
                {
                    Scan();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error scanning the chat log: " + ex.ToString().Replace(Environment.NewLine, " "), "FFXIV_ACT_Plugin");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// One pass. A chat log that moved or holds fewer entries than were read is read from its
        /// first entry.
        /// </summary>
        public unsafe void Scan()
        {
            IntPtr lengthArrayStart = _logHeader.LengthArrayStart;
            if (!_readMemory.ReadLogHeader(_logHeader))
                return;
            int count = (int)((_logHeader.LengthArrayEnd.ToInt64() - _logHeader.LengthArrayStart.ToInt64()) / sizeof(int));
            if (_logHeader.LengthArrayStart != lengthArrayStart || count < _logHeader.NextUnprocessedIndex)
                _logHeader.NextUnprocessedIndex = 0;
            if (count <= _logHeader.NextUnprocessedIndex)
                return;

            byte[] lengths = _readMemory.ReadBytes(_logHeader.LengthArrayStart, count * sizeof(int));
            for (int i = _logHeader.NextUnprocessedIndex; i < count; i++)
            {
                int start = i == 0 ? 0 : BitConverter.ToInt32(lengths, (i - 1) * sizeof(int));
                int end = BitConverter.ToInt32(lengths, i * sizeof(int));
                if (end - start < sizeof(LogDetailStruct))
                    continue;
                byte[] entry = _readMemory.ReadBytes(_logHeader.MessageArrayStart + start, end - start);
                LogDetailStruct detail;
                fixed (byte* p = entry)
                {
                    detail = *(LogDetailStruct*)p;
                }
                int textStart = sizeof(LogDetailStruct);
                int separator = Array.IndexOf(entry, (byte)0x1F, textStart);
                string speaker = separator < 0 ? "" : Encoding.UTF8.GetString(entry, textStart, separator - textStart);
                string text = separator < 0 ? Encoding.UTF8.GetString(entry, textStart, entry.Length - textStart) : Encoding.UTF8.GetString(entry, separator + 1, entry.Length - separator - 1);

                string line = _logFormat.FormatChatLogMessage(detail.EventType, speaker, text);
                _logOutput.WriteLine(LogMessageType.LogLine, DateTime.Now, line);
                _dataEvent.OnParsedLogLine(LogMessageType.LogLine, line);
                _dataSubscription.OnLogLine(detail.EventType, detail.Seconds, line);
            }
            _logHeader.NextUnprocessedIndex = count;
        }
    }
}
