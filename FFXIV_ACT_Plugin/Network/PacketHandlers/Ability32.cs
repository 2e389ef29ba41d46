/*
 * Decodes a Server_ActionEffect32 packet under the Ability32 opcode and passes its parts to
 * ProcessAbility, which it inherits from the Ability base class along with every service the
 * constructor forwards.
 */
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Resource;
using Machina.FFXIV.Headers;
using System;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class Ability32:Ability, IPacketHandler
    {
        public Ability32(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, IActionList skillList, ICombatantManager combatantManager, INetworkBuffManager buffManager):base(logOutput,logFormat,dataEvent,skillList,combatantManager,buffManager)
        {
        }

        public uint Opcode => (ushort)Server_MessageType.Ability32;

        public Type PacketType => typeof(Server_ActionEffect32);

        public unsafe int PacketLength => sizeof(Server_ActionEffect32);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActionEffectHeader effectHeader = *(Server_ActionEffectHeader*)bufferPtr;
                // The header and the full packet are both copied from offset 0, so the buffer must
                // hold at least PacketLength bytes; an empty array throws at &buffer[0].
                Server_ActionEffect32 packet = *(Server_ActionEffect32*)bufferPtr;

                // The literal 32 matches this handler's variant suffix and is passed with TargetID
                // and the raw Effects.
                ProcessAbility(packetDate, effectHeader, packet.TargetID, 32, packet.Effects);
            }
        }
    }
}
