/*
 * Disposable contract to start and stop packet scanning and to query network data validity as an
 * int.
 */
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public interface IScanPackets : IDisposable
    {
        void StartScan();
        void StopScan();
        int IsNetworkDataValid();
    }
}
