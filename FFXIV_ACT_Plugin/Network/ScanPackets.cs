using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Network.PacketHandlers;
using Machina.FFXIV;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network
{
    /// <summary>
    /// Runs the capture monitor on the source named by MemoryScanSettings.NetworkMessageFile and
    /// hands each game message to the packet handler of its opcode.
    /// </summary>
    public class ScanPackets : IScanPackets
    {
        private readonly Dictionary<uint, IPacketHandler> _handlers;
        private readonly DataSubscription _dataSubscription;
        private readonly FirewallManager _firewallManager;
        private readonly FFXIVNetworkMonitor _monitor = new FFXIVNetworkMonitor();
        private string _messageFile;
        private long _messageCount;

        public ScanPackets(IEnumerable<IPacketHandler> handlers, DataSubscription dataSubscription, FirewallManager firewallManager, ISettingsManager settingsManager)
        {
            _handlers = handlers.ToDictionary(x => x.Opcode);
            _dataSubscription = dataSubscription;
            _firewallManager = firewallManager;
            settingsManager.MemoryScanSettingsChanged += (sender, settings) => _messageFile = settings.NetworkMessageFile;
            _monitor.MessageReceived = OnMessageReceived;
        }

        public void StartScan()
        {
            _firewallManager.FixFirewallRules();
            Interlocked.Exchange(ref _messageCount, 0);
            _monitor.MessageFile = _messageFile;
            _monitor.Start();
        }

        public void StopScan()
        {
            _monitor.Stop();
        }

        public void Dispose()
        {
            StopScan();
        }

        /// <summary>
        /// OK once a message came in since the scan started; before that FirewallRule where a
        /// firewall could block the traffic, else NoDataReceived.
        /// </summary>
        public int IsNetworkDataValid()
        {
            if (Interlocked.Read(ref _messageCount) > 0)
                return (int)NetworkValidateEnum.OK;
            if (_firewallManager.IsFirewallEnabled() == true)
                return (int)NetworkValidateEnum.FirewallRule;
            return (int)NetworkValidateEnum.NoDataReceived;
        }

        /// <summary>
        /// The monitor's callback: raises NetworkReceived, then processes the message when a
        /// handler has its opcode and the message holds the handler's whole layout.
        /// </summary>
        public unsafe void OnMessageReceived(string connection, long epoch, byte[] message)
        {
            Interlocked.Increment(ref _messageCount);
            _dataSubscription.OnNetworkReceived(connection, epoch, message);

            if (message.Length < sizeof(Server_MessageHeader))
                return;
            Server_MessageHeader header;
            fixed (byte* messagePtr = message)
            {
                header = *(Server_MessageHeader*)messagePtr;
            }
            if (!_handlers.TryGetValue((ushort)header.MessageType, out IPacketHandler handler))
                return;
            if (message.Length < handler.PacketLength)
            {
                Trace.WriteLine(string.Format("Message {0:X4} too short: {1} bytes, {2} expected.", (ushort)header.MessageType, message.Length, handler.PacketLength), "FFXIV_ACT_Plugin");
                return;
            }

            try
            {
                handler.Process(message, DateTimeOffset.FromUnixTimeMilliseconds(epoch).LocalDateTime);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error processing message " + handler.GetType().Name + ": " + ex.ToString().Replace(Environment.NewLine, " "), "FFXIV_ACT_Plugin");
            }
        }
    }
}
