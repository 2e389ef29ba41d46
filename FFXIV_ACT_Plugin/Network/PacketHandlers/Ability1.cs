/*
 * Decodes a Server_ActionEffect1 packet under the Ability1 opcode and passes its parts to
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
    public class Ability1:Ability, IPacketHandler
    {
        public Ability1(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, IActionList skillList, ICombatantManager combatantManager, INetworkBuffManager buffManager):base(logOutput,logFormat,dataEvent,skillList,combatantManager,buffManager)
        {
        }

        public uint Opcode => (ushort)Server_MessageType.Ability1;

        public Type PacketType => typeof(Server_ActionEffect1);

        public unsafe int PacketLength => sizeof(Server_ActionEffect1);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActionEffectHeader effectHeader = *(Server_ActionEffectHeader*)bufferPtr;
                // The header and the full packet are both copied from offset 0, so the buffer must
                // hold at least PacketLength bytes; an empty array throws at &buffer[0].
                Server_ActionEffect1 packet = *(Server_ActionEffect1*)bufferPtr;

                // The literal 1 matches this handler's variant suffix and is passed with TargetID
                // and the raw Effects.
                ProcessAbility(packetDate, effectHeader, packet.TargetID, 1, packet.Effects);
            }
        }
    }
}
