/*
 * Drives the plug-in's memory readers against images that a small client model writes to disk,
 * then checks the combatants, zone, party and chat that the readers report. Client lays out
 * records in the Memory/Models structs of either bitness inside a byte list addressed from a fixed
 * base. It then writes a header that gives the addresses of the pointer table, zone, party and log
 * header. Each test writes an image, runs a scan pass through the NetworkTests harness or through
 * the started plug-in, and checks the log lines, subscriber events or combatant manager. Writing
 * the image again between passes models a client whose memory has changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Memory.Models;
using FFXIV_ACT_Plugin.Memory.Models.Global;
using Machina.FFXIV.Headers;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static FFXIV_ACT_Plugin.Tests.NetworkTests;

namespace FFXIV_ACT_Plugin.Tests
{
    public class MemoryTests
    {
        /// <summary>
        /// Kai is the first table entry and the one the parser names as the player, and OtherRen
        /// has Ren's name but is not listed in the party.
        /// </summary>
        private const uint Kai = 0x10000001, Ren = 0x10000002, OtherRen = 0x10000003, Dummy = 0x40000010;

        /// <summary>
        /// The game client's memory as the client stand-in reads it: the header, then the memory from
        /// Base on, with the records in the Memory/Models layouts of the client's bitness.
        /// </summary>
        private sealed class Client
        {
            /// <summary>
            /// Every address in the image is Base plus an index into the byte list, so subtracting
            /// Base turns an address back into a list index.
            /// </summary>
            private const long Base = 0x400000;
            public bool Is64Bit = true;
            public uint Zone = 132;
            /// <summary>
            /// The tuples become table entries in list order, and hp is written as both current and
            /// max HP.
            /// </summary>
            public List<(uint id, string name, byte job, ushort world, uint bnpcName, uint hp)> Combatants = new List<(uint, string, byte, ushort, uint, uint)>
            {
                (Kai, "Kai Tama", 0x16, 40, 0, 50000), (Ren, "Ren Tama", 0x1C, 40, 0, 45000), (Dummy, "Striking Dummy", 0, 0, 541, 50000),
            };
            /// <summary>
            /// Each id fills one party slot in order, and size is written as given rather than
            /// counted from ids.
            /// </summary>
            public (byte flag, byte size, uint[] ids) Party = (1, 2, new[] { Kai, Ren });
            public List<(uint type, string speaker, string text)> Chat = new List<(uint, string, string)>();

            /// <summary>
            /// Allocation gives each block its address, and Put or PutRecord then writes into space
            /// that already exists, so a block must be allocated before anything is written to it.
            /// Each call rebuilds the whole image from the current fields, which is how a test
            /// changes the client between scans.
            /// </summary>
            public unsafe void Write(string file)
            {
                var memory = new List<byte>();
                long Alloc(int size)
                {
                    // Each block starts where the list ends and is padded to a multiple of 16
                    // bytes, so size 20 takes 32 bytes. Size 0 adds nothing and shares its address
                    // with the next block.
                    long address = Base + memory.Count;
                    memory.AddRange(new byte[(size + 15) / 16 * 16]);
                    return address;
                }
                void Put(long address, byte[] bytes)
                {
                    for (int i = 0; i < bytes.Length; i++)
                        memory[(int)(address - Base) + i] = bytes[i];
                }
                // Records too large for mono to pass by value are copied from their address.
                void PutRecord(long address, byte* record, int size)
                {
                    for (int i = 0; i < size; i++)
                        memory[(int)(address - Base) + i] = record[i];
                }

                // The table has room for 512 eight-byte slots, a 32-bit image uses four bytes per
                // slot, and slots past the last combatant stay zero.
                long table = Alloc(512 * 8), zone = Alloc(sizeof(ZoneMapStruct)), party = Alloc(sizeof(PartyStruct64)), log = Alloc(sizeof(LogHeaderStruct64));
                Put(zone, Bytes(new ZoneMapStruct { ZoneId = Zone }));
                for (int i = 0; i < Combatants.Count; i++)
                {
                    var (id, name, job, world, bnpcName, hp) = Combatants[i];
                    byte[] nameBytes = Encoding.UTF8.GetBytes(name);
                    long record;
                    if (Is64Bit)
                    {
                        // MP 10000 and level 90 are the same for every record, and the level shows
                        // as 5A in the hex fields of the log lines.
                        var c = new CombatantStruct { BNpcNameID = bnpcName, HomeWorldID = world, CurrentHP = hp, MaxHP = hp, CurrentMP = 10000, Job = job, Level = 90 };
                        c.Header.ID = id;
                        // Marshal writes no terminator, but new zeroed the struct, so the bytes
                        // after the name are already zero.
                        Marshal(nameBytes, c.Header.Name);
                        PutRecord(record = Alloc(sizeof(CombatantStruct)), (byte*)&c, sizeof(CombatantStruct));
                        Put(table + i * 8, BitConverter.GetBytes(record));
                    }
                    else
                    {
                        var c = new Combatant32Struct { ID = id, BNpcNameID = bnpcName, HomeWorldID = world, CurrentHP = hp, MaxHP = hp, CurrentMP = 10000, Job = job, Level = 90 };
                        Marshal(nameBytes, &c.Name.FixedElementField);
                        PutRecord(record = Alloc(sizeof(Combatant32Struct)), (byte*)&c, sizeof(Combatant32Struct));
                        // The address is cut to 32 bits, which holds every address here because
                        // the addresses start at 0x400000 and the image is small.
                        Put(table + i * 4, BitConverter.GetBytes((uint)record));
                    }
                }

                // Each entry is four zero bytes, the type as four bytes, a 0x1F byte, and then
                // speaker, 0x1F and text in UTF-8. For example (0x0A, "Kai Tama", "Pull in 3")
                // takes 4+4+1+8+1+9 = 27 bytes.
                var entries = Chat.Select(e => BitConverter.GetBytes(0u).Concat(BitConverter.GetBytes(e.type)).Concat(new byte[] { 0x1F })
                    .Concat(Encoding.UTF8.GetBytes(e.speaker + "\u001F" + e.text)).ToArray()).ToList();
                // The +1 keeps both blocks non-empty when Chat is empty, so lengths and messages
                // never share an address.
                long lengths = Alloc(4 * entries.Count + 1), messages = Alloc(entries.Sum(e => e.Length) + 1);
                int end = 0;
                for (int i = 0; i < entries.Count; i++)
                {
                    Put(messages + end, entries[i]);
                    end += entries[i].Length;
                    // Each length slot holds the running end offset of its entry, not the entry's
                    // size, so entries of 27 and 20 bytes store 27 and 47.
                    Put(lengths + 4 * i, BitConverter.GetBytes(end));
                }
                // This is one past the last length slot, so with no chat it equals lengths.
                long lengthsEnd = lengths + 4 * entries.Count;
                if (Is64Bit)
                {
                    var p = new PartyStruct64 { PartyFlag1 = Party.flag, PartySize = Party.size };
                    for (int i = 0; i < Party.ids.Length; i++)
                        ((PartyEntryStruct64*)p.Entries)[i].ID = Party.ids[i];
                    PutRecord(party, (byte*)&p, sizeof(PartyStruct64));
                    // The Last fields point one past the last written length and message byte.
                    Put(log, Bytes(new LogHeaderStruct64 { LengthArrayFirst = (nint)lengths, LengthArrayLast = (nint)lengthsEnd, MessageArrayFirst = (nint)messages, MessageArrayLast = (nint)(messages + end) }));
                }
                else
                {
                    var p = new PartyStruct32 { PartyFlag1 = Party.flag, PartySize = Party.size };
                    for (int i = 0; i < Party.ids.Length; i++)
                        ((PartyEntryStruct32*)&p.Entries)[i].ID = Party.ids[i];
                    PutRecord(party, (byte*)&p, sizeof(PartyStruct32));
                    // The 32-bit header gets the same four addresses cut to uint.
                    Put(log, Bytes(new LogHeaderStruct32 { LengthArrayFirst = (uint)lengths, LengthArrayLast = (uint)lengthsEnd, MessageArrayFirst = (uint)messages, MessageArrayLast = (uint)(messages + end) }));
                }

                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // The layout is the eight ASCII bytes "MEMIMAGE", the bitness as a 4-byte int,
                // then five 8-byte addresses (also for 32-bit images) and then the memory bytes
                // from Base on.
                File.WriteAllBytes(file, Encoding.ASCII.GetBytes("MEMIMAGE").Concat(BitConverter.GetBytes(Is64Bit ? 64 : 32))
                    .Concat(new[] { Base, table, zone, party, log }.SelectMany(BitConverter.GetBytes)).Concat(memory).ToArray());
            }

            private static unsafe void Marshal(byte[] name, byte* field)
            {
                for (int i = 0; i < name.Length; i++)
                    field[i] = name[i];
            }
        }

        /// <summary>
        /// Builds a one-target ability with sequence 1. The low bits of the first effect hold 3 and
        /// the top 16 bits hold the damage, so 300 gives 0x012C000000000003.
        /// </summary>
        private static byte[] Ability(uint source, uint action, uint target, ushort damage)
        {
            var m = new Server_ActionEffect1 { Header = new Server_ActionEffectHeader { MessageHeader = H(source, Server_MessageType.Ability1), ActionID = action, Sequence = 1, EffectCount = 1 } };
            unsafe
            {
                m.Effects[0] = 3 | (ulong)damage << 48;
                m.TargetID[0] = target;
            }
            return Bytes(m);
        }

        /// <summary>
        /// Drops the first two fields and the last one, so "0|t|000A|Kai Tama|Pull in 3|h" gives
        /// 000A, Kai Tama and Pull in 3.
        /// </summary>
        private static string[] Fields(string line) => line.Split('|').Skip(2).Reverse().Skip(1).Reverse().ToArray();

        [Fact]
        public void StartedPluginReadsTheImageAndTellsSubscribers()
        {
            // A fresh folder per run keeps images from earlier runs out of the plug-in's reach.
            string appData = Path.Combine(Path.GetTempPath(), "memory-tests-" + Guid.NewGuid().ToString("N"));
            var host = new FormActMain { AppDataFolder = new DirectoryInfo(appData) };
            try
            {
                host.Show();
                var plugin = new PluginMain();
                host.StartPlugin(plugin);
                var events = new ConcurrentQueue<string>();
                // Handlers are attached before the image exists, so no event raised by the first
                // scan of it is missed.
                plugin.DataSubscription.CombatantAdded += c => events.Enqueue("added " + ((Combatant)c).Name);
                plugin.DataSubscription.ZoneChanged += (id, name) => events.Enqueue($"zone {id} {name}");
                plugin.DataSubscription.PartyListChanged += (party, size) => events.Enqueue($"party {size} {string.Join(",", party.Select(x => x.ToString("X")))}");
                plugin.DataSubscription.LogLine += (type, seconds, line) => events.Enqueue("chat " + line);
                // The image is written to the host's app data folder under the file name that the
                // started plug-in reads on its own.
                new Client { Chat = { (0x0A, "Kai Tama", "Pull in 3") } }.Write(Path.Combine(appData, "FFXIVMemory.image"));
                // Polls for up to 200 × 50 ms = 10 s, until all six expected events have arrived.
                for (int i = 0; i < 200 && events.Count < 6; i++)
                {
                    Thread.Sleep(50);
                }
                // The events are sorted because they come from the plug-in's own threads in no
                // fixed order.
                Assert.Equal(new[] { "added Kai Tama", "added Ren Tama", "added Striking Dummy", "chat 000A|Kai Tama|Pull in 3", "party 2 10000001,10000002", "zone 132 New Gridania" }, events.OrderBy(x => x));
            }
            finally
            {
                // The host is closed and disposed before the folder is deleted.
                host.Close();
                host.Dispose();
                Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void APassWritesWhatTheParserReadsBackAsZonePlayerCombatantsAndParty()
        {
            using (var n = new NetworkTests.Network())
            {
                // PartyOnly is set so that the encounter keeps only party members and the player.
                n.Services.GetRequiredService<ISettingsManager>().UpdateParseSettings(new ParseSettings { ParseFilter = ParseFilterMode.PartyOnly });
                var client = new Client();
                // A fourth combatant with Ren's name, on world 54 and outside the party, is added.
                client.Combatants.Add((OtherRen, "Ren Tama", 0x1C, 54, 0, 45000));
                client.Write(n.Image);
                n.ScanMemory();

                // Both Ren records are kept, because the manager keys combatants by id and not by
                // name.
                Assert.Equal(new[] { "Kai Tama", "Ren Tama", "Ren Tama", "Striking Dummy" }, n.Services.GetRequiredService<CombatantManager>().Combatants.Values.Select(c => c.Name).OrderBy(x => x));
                string[] lines = n.Lines();
                // The seven lines cover the zone, the player, one line per combatant and the
                // party.
                Assert.Equal(new[] { 1, 2, 3, 3, 3, 3, 5 }, lines.Select(l => int.Parse(l.Split('|')[0])));
                // Zone 132 is written in hex as 84, followed by its name.
                Assert.Equal(new[] { "84", "New Gridania" }, Fields(lines[0]));
                Assert.Equal(new[] { "10000001", "Kai Tama" }, Fields(lines[1]));
                // Ren's fields show the job as 1C, level 90 as 5A, world 40 as 28 and the world's
                // name, then HP, max HP and MP.
                Assert.Equal(new[] { "10000002", "Ren Tama", "1C", "5A", "00000000", "28", "Jenova", "0", "0", "45000", "45000", "10000", "0" }, Fields(lines[3]));
                // The dummy has world 0, so its world-name field is empty, and its bnpcName 541
                // shows in decimal.
                Assert.Equal(new[] { "40000010", "Striking Dummy", "0", "5A", "00000000", "0", "", "541", "0", "50000", "50000", "10000", "0" }, Fields(lines[4]));
                Assert.Equal(new[] { "2", "10000001", "10000002" }, Fields(lines[6]));

                // The party's Ren, the other Ren (not in the party) and the player hit the dummy.
                n.Send(Ability(Ren, 0x45CD, Dummy, 300), Ability(OtherRen, 0x45CD, Dummy, 400), Ability(Kai, 0x4B, Dummy, 500));
                Assert.Contains("|10000002|Ren Tama|45CD|", n.Lines()[7]);
                n.Parse();
                Assert.Empty(n.Messages);
                EncounterData encounter = Assert.Single(n.Host.Encounters);
                Assert.Equal("New Gridania", encounter.ZoneName);
                // OtherRen's 400 is missing because PartyOnly drops him. Ren's name gets his
                // world's name appended, and Kai's hits are filed under the host's character name.
                Assert.Equal(new[] { ("Ren Tama-Jenova", 300L, "Sch"), (ActGlobals.charName, 500L, "Drg") },
                    encounter.Actions.Select(a => (a.Attacker, a.Damage, (string)a.Tags["Job"])));
            }
        }

        [Fact]
        public void AKnownCombatantIsUpdatedAndOneGoneFromTheTableIsRemovedWithItsBuffs()
        {
            using (var n = new NetworkTests.Network())
            {
                var removed = new ConcurrentQueue<Combatant>();
                n.Services.GetRequiredService<DataSubscription>().CombatantRemoved += c => removed.Enqueue((Combatant)c);
                var client = new Client();
                // The first scan builds the combatants, and buffs are then set on the Kai and
                // dummy objects it created.
                client.Write(n.Image);
                n.ScanMemory();
                CombatantManager manager = n.Services.GetRequiredService<CombatantManager>();
                Combatant kai = manager.GetCombatantById(Kai);
                var buffs = new[] { new NetworkBuff { BuffID = 0x31 } };
                kai.NetworkBuffs = buffs;
                manager.GetCombatantById(Dummy).NetworkBuffs = new[] { new NetworkBuff { BuffID = 0xB3 } };
                // Lines already written are counted so that only those from the second pass are
                // checked.
                int written = n.Lines().Length;

                // Removing index 2 takes the dummy out of the table, and Kai's HP drops from 50000
                // to 32000.
                client.Combatants.RemoveAt(2);
                client.Combatants[0] = (Kai, "Kai Tama", 0x16, 40, 0, 32000);
                client.Write(n.Image);
                n.ScanMemory();

                // The same Kai object is kept and updated in place, so buffs set by the network
                // survive a memory scan.
                Assert.Same(kai, manager.GetCombatantById(Kai));
                Assert.Equal((32000u, buffs), (kai.CurrentHP, kai.NetworkBuffs));
                Assert.Null(manager.GetCombatantById(Dummy));
                string[] lines = n.Lines().Skip(written).ToArray();
                // The second pass writes exactly one line, a type 4 line whose id field is the
                // removed dummy's.
                Assert.Equal("40000010", Assert.Single(lines, l => l.StartsWith("4|")).Split('|')[2]);
                Assert.Single(lines);
                // CombatantRemoved fires off the scan thread, so the test polls for up to 5 s.
                for (int i = 0; i < 100 && removed.IsEmpty; i++)
                {
                    Thread.Sleep(50);
                }
                Combatant gone = Assert.Single(removed);
                // The removed combatant is reported with the buffs it held.
                Assert.Equal(("Striking Dummy", (ushort)0xB3), (gone.Name, gone.NetworkBuffs[0].BuffID));
            }
        }

        [Fact]
        public void ChatEntriesAreWrittenOnceAndAnEchoEndEndsTheEncounter()
        {
            using (var n = new NetworkTests.Network())
            {
                var client = new Client { Chat = { (0x0A, "Kai Tama", "Pull in 3") } };
                client.Write(n.Image);
                // Two scans of an unchanged image must write the chat entry only once.
                n.ScanMemory();
                n.ScanMemory();
                Assert.Equal(new[] { "000A", "Kai Tama", "Pull in 3" }, Fields(Assert.Single(n.Lines(), l => l.StartsWith("0|"))));
                n.Parse();
                // Setting an encounter puts the host into combat so the later echo line can end
                // it.
                n.Host.SetEncounter(DateTime.Now, "Kai Tama", "Striking Dummy");
                // Lines written up to now are counted so that only later lines are checked and
                // parsed.
                int parsed = n.Lines().Length;

                client.Chat.Add((0x38, "", "end"));
                client.Write(n.Image);
                n.ScanMemory();
                string[] chat = n.Lines().Skip(parsed).ToArray();
                // Only the new entry is written, and its empty speaker stays as an empty field.
                Assert.Equal(new[] { "0038", "", "end" }, Fields(Assert.Single(chat)));
                // Writing the line alone does not end combat; the host leaves combat only when the
                // parser reads it.
                Assert.True(n.Host.InCombat);
                n.Parse(parsed);
                Assert.False(n.Host.InCombat);

                // A chat log that was emptied is read from its start again.
                client.Chat.Clear();
                client.Chat.Add((0x0A, "Ren Tama", "Again"));
                client.Write(n.Image);
                n.ScanMemory();
                // The last field of the final line is cut off before the speaker and text are
                // checked at its end.
                Assert.EndsWith("|000A|Ren Tama|Again", n.Lines().Last().Substring(0, n.Lines().Last().LastIndexOf('|')));
            }
        }

        [Fact]
        public void A32BitImageIsReadThroughThe32BitLayouts()
        {
            var lines = new List<string[]>();
            foreach (bool is64Bit in new[] { true, false })
            {
                using (var n = new NetworkTests.Network())
                {
                    // Both passes use the same client, so only the record layouts differ between
                    // them.
                    new Client { Is64Bit = is64Bit, Chat = { (0x0A, "Kai Tama", "Pull in 3"), (0x0E, "Ren Tama", "Ready") } }.Write(n.Image);
                    // Attach reads the bitness from the image header and picks the matching client
                    // mode.
                    Assert.Equal(is64Bit ? FFXIVClientMode.FFXIV_64 : FFXIVClientMode.FFXIV_32, n.Services.GetRequiredService<ReadMemory>().Attach());
                    n.ScanMemory();
                    // Each line keeps its type and Fields, without the timestamp or last field, so
                    // the two passes can be compared directly.
                    lines.Add(n.Lines().Select(l => string.Join("|", l.Split('|')[0], string.Join("|", Fields(l)))).ToArray());
                }
            }
            // Eight lines are expected: zone, player, three combatants, party and two chat
            // entries.
            Assert.Equal(8, lines[0].Length);
            Assert.Equal(lines[0], lines[1]);
        }
    }
}
