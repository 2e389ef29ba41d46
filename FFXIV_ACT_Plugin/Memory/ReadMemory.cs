using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Memory.Models;
using FFXIV_ACT_Plugin.Memory.Models.Global;
using GameClient;

namespace FFXIV_ACT_Plugin.Memory
{
    /// <summary>
    /// Attaches to the game client (the memory image named by MemoryScanSettings.MemoryImageFile)
    /// anew on each pass, and reads its records with the layouts that its FFXIVClientMode selects:
    /// Models/Global for a 64-bit client, the *32 layouts for a 32-bit one. Each read takes the
    /// client of one pass, so a read never mixes two images.
    /// </summary>
    public class ReadMemory : SubsystemBase
    {
        private string _imageFile;
        private ClientProcess _process;

        public ReadMemory(ISettingsManager settingsManager)
        {
            settingsManager.MemoryScanSettingsChanged += (sender, settings) => _imageFile = settings.MemoryImageFile;
        }

        /// <summary>
        /// Unknown while there is no client.
        /// </summary>
        public FFXIVClientMode ClientMode => ModeOf(_process);

        private static FFXIVClientMode ModeOf(ClientProcess process)
        {
            if (process == null)
                return FFXIVClientMode.Unknown;
            return process.Is64Bit ? FFXIVClientMode.FFXIV_64 : FFXIVClientMode.FFXIV_32;
        }

        internal override void Run()
        {
            while (!Abort)
            {
                Attach();
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Reads the client anew; a rewritten image is seen from here on.
        /// </summary>
        public FFXIVClientMode Attach()
        {
            _process = ClientProcess.Open(_imageFile);
            return ClientMode;
        }

        private static unsafe T Read<T>(ClientProcess process, IntPtr address) where T : unmanaged
        {
            byte[] bytes = process.Read(address, sizeof(T));
            fixed (byte* p = bytes)
            {
                return *(T*)p;
            }
        }

        private static unsafe string ReadName(byte* name, int length)
        {
            int end = 0;
            while (end < length && name[end] != 0)
                end++;
            return Encoding.UTF8.GetString(name, end);
        }

        public byte[] ReadBytes(IntPtr address, int length) => _process?.Read(address, length) ?? new byte[length];

        /// <summary>
        /// The combatant table: one address a slot, zero for an empty slot.
        /// </summary>
        public IntPtr[] ReadCombatantTable(int slots)
        {
            ClientProcess process = _process;
            var table = new IntPtr[slots];
            if (process == null)
                return table;
            int size = process.Is64Bit ? 8 : 4;
            byte[] bytes = process.Read(process.CombatantTable, slots * size);
            for (int i = 0; i < slots; i++)
                table[i] = new IntPtr(process.Is64Bit ? BitConverter.ToInt64(bytes, i * size) : BitConverter.ToUInt32(bytes, i * size));
            return table;
        }

        public unsafe Combatant ReadCombatant(IntPtr address)
        {
            ClientProcess process = _process;
            if (process == null)
                return null;
            if (ModeOf(process) == FFXIVClientMode.FFXIV_64)
            {
                CombatantStruct c = Read<CombatantStruct>(process, address);
                return new Combatant
                {
                    ID = c.Header.ID, Name = ReadName(c.Header.Name, 64), Job = c.Job, Level = c.Level, OwnerID = c.Header.OwnerID,
                    WorldID = c.HomeWorldID, BNpcID = c.Header.BNpcID, BNpcNameID = c.BNpcNameID,
                    CurrentHP = c.CurrentHP, MaxHP = c.MaxHP, CurrentMP = c.CurrentMP,
                    PosX = c.Header.PosX, PosY = c.Header.PosY, PosZ = c.Header.PosZ, Heading = c.Header.Heading,
                };
            }
            Combatant32Struct c32 = Read<Combatant32Struct>(process, address);
            return new Combatant
            {
                ID = c32.ID, Name = ReadName(&c32.Name.FixedElementField, 64), Job = c32.Job, Level = c32.Level, OwnerID = c32.OwnerID,
                WorldID = c32.HomeWorldID, BNpcID = c32.BNpcID, BNpcNameID = c32.BNpcNameID,
                CurrentHP = c32.CurrentHP, MaxHP = c32.MaxHP, CurrentMP = c32.CurrentMP,
                PosX = c32.PosX, PosY = c32.PosY, PosZ = c32.PosZ, Heading = c32.Heading,
            };
        }

        /// <summary>
        /// The zone record has one layout for both clients.
        /// </summary>
        public uint ReadZoneId()
        {
            ClientProcess process = _process;
            return process == null ? 0 : Read<ZoneMapStruct>(process, process.ZoneMap).ZoneId;
        }

        /// <summary>
        /// The ids of the occupied entries of the party record (the party's own first, then the
        /// alliance's), and its size.
        /// </summary>
        public unsafe Party ReadParty()
        {
            ClientProcess process = _process;
            var members = new List<uint>();
            if (process == null)
                return new Party { MemberIDs = members.ToArray() };
            byte partyFlag, partySize;
            if (ModeOf(process) == FFXIVClientMode.FFXIV_64)
            {
                PartyStruct64 party = Read<PartyStruct64>(process, process.Party);
                for (int i = 0; i < 32704 / sizeof(PartyEntryStruct64); i++)
                    members.Add(((PartyEntryStruct64*)party.Entries)[i].ID);
                (partyFlag, partySize) = (party.PartyFlag1, party.PartySize);
            }
            else
            {
                PartyStruct32 party = Read<PartyStruct32>(process, process.Party);
                for (int i = 0; i < sizeof(PartyStruct32.EntriesBuffer) / sizeof(PartyEntryStruct32); i++)
                    members.Add(((PartyEntryStruct32*)&party.Entries)[i].ID);
                (partyFlag, partySize) = (party.PartyFlag1, party.PartySize);
            }
            members.RemoveAll(id => id == 0 || id == 0xE0000000);
            bool isInParty = partyFlag != 0;
            return new Party { IsInParty = isInParty, PartySize = isInParty ? partySize : (byte)0, MemberIDs = isInParty ? members.ToArray() : new uint[0] };
        }

        /// <summary>
        /// Fills the header's arrays from the chat log header; false while there is no client.
        /// NextUnprocessedIndex is the caller's.
        /// </summary>
        public bool ReadLogHeader(LogHeader header)
        {
            ClientProcess process = _process;
            if (process == null)
                return false;
            if (ModeOf(process) == FFXIVClientMode.FFXIV_64)
            {
                LogHeaderStruct64 h = Read<LogHeaderStruct64>(process, process.ChatLog);
                header.LengthArrayStart = h.LengthArrayFirst;
                header.LengthArrayEnd = h.LengthArrayLast;
                header.MessageArrayStart = h.MessageArrayFirst;
                header.MessageArrayEnd = h.MessageArrayLast;
            }
            else
            {
                LogHeaderStruct32 h = Read<LogHeaderStruct32>(process, process.ChatLog);
                header.LengthArrayStart = new IntPtr(h.LengthArrayFirst);
                header.LengthArrayEnd = new IntPtr(h.LengthArrayLast);
                header.MessageArrayStart = new IntPtr(h.MessageArrayFirst);
                header.MessageArrayEnd = new IntPtr(h.MessageArrayLast);
            }
            return true;
        }
    }
}
