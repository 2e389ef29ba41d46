// Stand-in for the network-capture library's message layouts (the library is its maker's and is
// not served). Only the fields the plug-in's packet handlers read, packed without padding
// (Pack = 1) so that sizeof and pointer casts give the offsets samples/make_sample.py writes.
// The opcodes and layouts are this stand-in's own; they do not follow any game version.
using System.Runtime.InteropServices;

namespace Machina.FFXIV.Headers
{
    public enum Server_MessageType : ushort
    {
        Ability1 = 0x0101,
        Ability8 = 0x0108,
        Ability16 = 0x0110,
        Ability24 = 0x0118,
        Ability32 = 0x0120,
        ActorCast = 0x0201,
        ActorControl = 0x0301,
        ActorControlSelf = 0x0302,
        ActorControlTarget = 0x0303,
        ActorGauge = 0x0401,
        StatusEffectList = 0x0501,
        StatusEffectList2 = 0x0502,
        StatusEffectList3 = 0x0503,
        StatusEffectListForay3 = 0x0504,
        BossStatusEffectList = 0x0505,
        EffectResult = 0x0601,
        EffectResultBasic = 0x0602,
        UpdateHpMpTp = 0x0701,
        SystemLogMessage = 0x0801,
        Waymark = 0x0901,
        PresetWaymark = 0x0902,
    }

    /// <summary>
    /// The actor control categories the handlers tell apart; damage and heal ticks (1541, 1540)
    /// are compared by number.
    /// </summary>
    public enum Server_ActorControlCategory : ushort
    {
        Death6 = 6,
        Cancelcast = 15,
        StatusEffectTimeChange22 = 22,
        TargetIcon34 = 34,
        Tether35 = 35,
        Targetable54 = 54,
        MapEffect109 = 109,
        SetTargetSign502 = 502,
        LimitBreak505 = 505,
    }

    public enum WaymarkType : byte
    {
        A, B, C, D, One, Two, Three, Four
    }

    /// <summary>
    /// Starts every message: the actor the message is about and its opcode.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_MessageHeader
    {
        public uint ActorID;
        public Server_MessageType MessageType;
        public ushort Unknown4;
    }

    /// <summary>
    /// The prefix of every action effect message; its MessageHeader.ActorID is the source.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_ActionEffectHeader
    {
        public Server_MessageHeader MessageHeader;
        public uint ActionID;
        public uint Sequence;
        /// <summary>
        /// How many target slots are used.
        /// </summary>
        public byte EffectCount;
    }

    // Each target has eight effect entries of 8 bytes: type, param0, param1, param2, flags1,
    // flags2 and a 16-bit value (little-endian), in that order.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_ActionEffect1
    {
        public Server_ActionEffectHeader Header;
        public fixed ulong Effects[8];
        public fixed ulong TargetID[1];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_ActionEffect8
    {
        public Server_ActionEffectHeader Header;
        public fixed ulong Effects[8 * 8];
        public fixed ulong TargetID[8];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_ActionEffect16
    {
        public Server_ActionEffectHeader Header;
        public fixed ulong Effects[8 * 16];
        public fixed ulong TargetID[16];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_ActionEffect24
    {
        public Server_ActionEffectHeader Header;
        public fixed ulong Effects[8 * 24];
        public fixed ulong TargetID[24];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_ActionEffect32
    {
        public Server_ActionEffectHeader Header;
        public fixed ulong Effects[8 * 32];
        public fixed ulong TargetID[32];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_ActorCast
    {
        public Server_MessageHeader MessageHeader;
        public uint ActionID;
        public float CastTime;
        public uint TargetID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_ActorControl
    {
        public Server_MessageHeader MessageHeader;
        public Server_ActorControlCategory category;
        public ushort padding;
        public uint param1;
        public uint param2;
        public uint param3;
        public uint param4;
        public uint padding1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_ActorControlSelf
    {
        public Server_MessageHeader MessageHeader;
        public Server_ActorControlCategory category;
        public ushort padding;
        public uint param1;
        public uint param2;
        public uint param3;
        public uint param4;
        public uint param5;
        public uint param6;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_ActorControlTarget
    {
        public Server_MessageHeader MessageHeader;
        public Server_ActorControlCategory category;
        public ushort padding;
        public uint param1;
        public uint param2;
        public uint TargetID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_ActorGauge
    {
        public Server_MessageHeader MessageHeader;
        public uint param1;
        public uint param2;
        public uint param3;
        public uint param4;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_StatusEffectListEntry
    {
        public ushort EffectID;
        public ushort OtherInfo;
        public float Duration;
        public uint ActorID;
    }

    /// <summary>
    /// Thirty status entries in a row; the handlers take the address of the first,
    /// FixedElementField, and index from there.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 30 * 12)]
    public struct Server_StatusEffectListEntries
    {
        public Server_StatusEffectListEntry FixedElementField;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_StatusEffectList
    {
        public Server_MessageHeader MessageHeader;
        public byte JobID;
        public byte Level1;
        public byte Level2;
        public byte Level3;
        public uint CurrentHP;
        public uint MaxHP;
        public ushort CurrentMP;
        public ushort MaxMP;
        public byte DamageShield;
        public uint Unknown1;
        public uint Unknown2;
        public Server_StatusEffectListEntries Effects;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_StatusEffectList2
    {
        public Server_MessageHeader MessageHeader;
        public byte JobID;
        public byte Level1;
        public byte Level2;
        public byte Level3;
        public uint CurrentHP;
        public uint MaxHP;
        public ushort CurrentMP;
        public ushort MaxMP;
        public byte DamageShield;
        public uint Unknown1;
        public uint Unknown2;
        public Server_StatusEffectListEntries Effects;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_StatusEffectList3
    {
        public Server_MessageHeader MessageHeader;
        public Server_StatusEffectListEntries Effects;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_StatusEffectListForay3
    {
        public Server_MessageHeader MessageHeader;
        public byte JobID;
        public byte Level1;
        public byte Level2;
        public byte Level3;
        public uint CurrentHP;
        public uint MaxHP;
        public ushort CurrentMP;
        public ushort MaxMP;
        public byte DamageShield;
        public Server_StatusEffectListEntries Effects;
    }

    /// <summary>
    /// Two blocks of thirty status entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_BossStatusEffectList
    {
        public Server_MessageHeader MessageHeader;
        public byte JobID;
        public byte Level1;
        public byte Level2;
        public byte Level3;
        public uint CurrentHP;
        public uint MaxHP;
        public ushort CurrentMP;
        public ushort MaxMP;
        public byte DamageShield;
        public uint Unknown1;
        public uint Unknown2;
        public fixed byte Effects1[30 * 12];
        public fixed byte Effects2[30 * 12];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_EffectResultEntry
    {
        public byte EffectIndex;
        public byte unknown1;
        public ushort EffectID;
        public ushort unknown2;
        public ushort unknown3;
        public float duration;
        public uint SourceActorID;
    }

    /// <summary>
    /// Four effect result entries in a row, reached through the first, FixedElementField.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 4 * 16)]
    public struct Server_EffectResultEntries
    {
        public Server_EffectResultEntry FixedElementField;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_EffectResult
    {
        public Server_MessageHeader MessageHeader;
        public uint RelatedActionSequence;
        public uint CurrentHP;
        public uint MaxHP;
        public ushort CurrentMP;
        public byte Unknown3;
        public byte DamageShield;
        public byte EffectCount;
        public ushort Unknown6;
        public Server_EffectResultEntries Effects;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_EffectResultBasic
    {
        public Server_MessageHeader MessageHeader;
        public uint RelatedActionSequence;
        public uint CurrentHP;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_UpdateHpMpTp
    {
        public Server_MessageHeader MessageHeader;
        public uint CurrentHp;
        public ushort CurrentMp;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_SystemLogMessage
    {
        public Server_MessageHeader MessageHeader;
        public uint unknown1;
        public uint logmessageid;
        public uint param1;
        public uint param2;
        public uint param3;
    }

    /// <summary>
    /// Positions are in thousandths of a world unit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Server_Waymark
    {
        public enum WaymarkStatus : byte
        {
            Off,
            On
        }

        public Server_MessageHeader MessageHeader;
        public WaymarkType Waymark;
        public WaymarkStatus Status;
        public int PosX;
        public int PosY;
        public int PosZ;
    }

    /// <summary>
    /// All eight waymarks at once: bit n of WaymarkStatus is set when waymark n (WaymarkType) is
    /// placed; positions in thousandths of a world unit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Server_PresetWaymark
    {
        public Server_MessageHeader MessageHeader;
        public byte WaymarkStatus;
        public fixed int PosX[8];
        public fixed int PosY[8];
        public fixed int PosZ[8];
    }
}
