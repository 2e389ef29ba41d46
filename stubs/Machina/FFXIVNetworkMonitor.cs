// Stand-in for the network-capture library's monitor (the library is its maker's and is not
// served). The game's traffic is not on this machine, so the monitor reads game messages from a
// file named by a setting, the way a capture reads a connection: each message added to the file
// while the monitor runs is handed to MessageReceived.
//
// File format, one record per message: int32 length of the message, int32 time in milliseconds
// from the start of the recording, then the message bytes (a Server_MessageHeader and the rest of
// its layout). A record at time 0 starts a recording: its messages are stamped from the moment it
// is read, keeping their spacing.
using System;
using System.IO;
using System.Threading;

namespace Machina.FFXIV
{
    /// <summary>
    /// connection names the source, epoch is the message time in milliseconds since 1970-01-01 UTC.
    /// </summary>
    public delegate void MessageReceivedDelegate(string connection, long epoch, byte[] message);

    public class FFXIVNetworkMonitor
    {
        private readonly object _lock = new object();
        private Timer _timer;
        private long _position;
        private long _recordingStart;

        /// <summary>
        /// The file the messages are read from.
        /// </summary>
        public string MessageFile { get; set; }

        public MessageReceivedDelegate MessageReceived { get; set; }

        /// <summary>
        /// Starts reading what is added to the file from now on.
        /// </summary>
        public void Start()
        {
            Stop();
            _position = File.Exists(MessageFile) ? new FileInfo(MessageFile).Length : 0;
            _recordingStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            _timer = new Timer(Poll, null, 0, 100);
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void Poll(object state)
        {
            if (!Monitor.TryEnter(_lock))
            {
                return;
            }
            try
            {
                if (_timer == null || !File.Exists(MessageFile))
                {
                    return;
                }
                using (var stream = new FileStream(MessageFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // A file made anew is read from its start.
                    if (stream.Length < _position)
                    {
                        _position = 0;
                    }
                    stream.Position = _position;
                    var reader = new BinaryReader(stream);
                    while (stream.Length - stream.Position >= 8)
                    {
                        int length = reader.ReadInt32();
                        int time = reader.ReadInt32();
                        if (stream.Length - stream.Position < length)
                        {
                            break; // the rest of the record is not written yet
                        }
                        byte[] message = reader.ReadBytes(length);
                        _position = stream.Position;
                        if (time == 0)
                        {
                            _recordingStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        }
                        MessageReceived?.Invoke(MessageFile, _recordingStart + time, message);
                    }
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }
    }
}
