/*
 * Provides a harness that runs the plug-in's composed services against files in a temporary
 * folder, together with tests of how network messages become log lines, buffs, markers and
 * encounters. Network builds the service graph, points the memory-scan settings at its folder,
 * feeds raw message bytes to ScanPackets one second apart, reads the day's log file back, and
 * replays lines into ParseMediator as live lines. The message builders lay out Machina header
 * structs as raw bytes through Bytes, so each test describes the exact bytes the scanner receives.
 * MemoryTests reuses the harness, Bytes and H.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Common;
using Combatant = FFXIV_ACT_Plugin.Common.Models.Combatant;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Network;
using FFXIV_ACT_Plugin.Parse;
using Machina.FFXIV.Headers;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// Test classes that make a host window share the host's one global window (ActGlobals), so they
// must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FFXIV_ACT_Plugin.Tests
{
    public class NetworkTests
    {
        private const uint Kai = 0x10000001, Ren = 0x10000002, Dummy = 0x40000010;
        /// <summary>
        /// The samples folder is found five directory levels above the test's base directory.
        /// </summary>
        private static readonly string Samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "samples");

        /// <summary>
        /// Copies the struct's raw bytes into an array of exactly sizeof(T) bytes. The unmanaged
        /// constraint allows the pointer copy, and no marshalling is done.
        /// </summary>
        internal static unsafe byte[] Bytes<T>(T message) where T : unmanaged
        {
            var bytes = new byte[sizeof(T)];
            fixed (byte* p = bytes)
            {
                *(T*)p = message;
            }
            return bytes;
        }

        /// <summary>
        /// Fills only the actor and type, and leaves every other header field zero.
        /// </summary>
        internal static Server_MessageHeader H(uint actor, Server_MessageType type) => new Server_MessageHeader { ActorID = actor, MessageType = type };

        /// <summary>
        /// Omitted parameters are sent as 0.
        /// </summary>
        private static byte[] Control(uint actor, Server_ActorControlCategory category, uint p1 = 0, uint p2 = 0, uint p3 = 0, uint p4 = 0)
            => Bytes(new Server_ActorControl { MessageHeader = H(actor, Server_MessageType.ActorControl), category = category, param1 = p1, param2 = p2, param3 = p3, param4 = p4 });

        /// <summary>
        /// Builds a one-entry effect result with HP 100 of 200 and a 15-second status, placed at
        /// the given status index.
        /// </summary>
        private static unsafe byte[] EffectResult(uint actor, byte index, ushort statusId, uint source)
        {
            var m = new Server_EffectResult { MessageHeader = H(actor, Server_MessageType.EffectResult), EffectCount = 1, CurrentHP = 100, MaxHP = 200 };
            m.Effects.FixedElementField = new Server_EffectResultEntry { EffectIndex = index, EffectID = statusId, duration = 15, SourceActorID = source };
            return Bytes(m);
        }

        /// <summary>
        /// The plug-in's services writing their log to a folder of the test's own and reading the
        /// game client's memory from an image there, and a host window.
        /// </summary>
        internal sealed class Network : IDisposable
        {
            /// <summary>
            /// Each harness builds its own service provider, so services and their state are not
            /// shared between tests.
            /// </summary>
            public readonly ServiceProvider Services = CompositionRoot.Build();
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "network-tests-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Gathers the exception messages the settings manager reports, so a test can assert
            /// that none were raised.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public readonly FormActMain Host = new FormActMain();
            public ScanPackets Scanner => Services.GetRequiredService<ScanPackets>();
            public string Source => Path.Combine(Folder, "source.messages");
            public string Image => Path.Combine(Folder, "client.image");
            /// <summary>
            /// Epoch starts at the current time in milliseconds, and each message sent moves it
            /// forward by one second.
            /// </summary>
            private long _epoch = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            public Network()
            {
                var settings = Services.GetRequiredService<ISettingsManager>();
                settings.ExceptionMessageAdded += (s, m) => Messages.Add(m);
                settings.UpdateParseSettings(new ParseSettings());
                // These services are resolved before the memory-scan settings are set, so each one
                // already exists when the paths to the folder, message file and image are given.
                Services.GetRequiredService<LogOutput>();
                Services.GetRequiredService<ScanPackets>();
                Services.GetRequiredService<ReadMemory>();
                settings.UpdateMemoryScanSettings(new MemoryScanSettings { LogFileFolder = Folder, NetworkMessageFile = Source, MemoryImageFile = Image });
            }

            public void Send(params byte[][] messages)
            {
                foreach (byte[] message in messages)
                {
                    // Every message arrives on the connection named "test", 1000 ms after the one
                    // before it.
                    Scanner.OnMessageReceived("test", _epoch += 1000, message);
                }
            }

            public string[] Lines()
            {
                // The log file name depends on the date, so lines are read from today's file.
                string file = Services.GetRequiredService<LogOutput>().GetLogFileName(DateTime.Now);
                var lines = new List<string>();
                // Nothing has been written yet, so there are no lines.
                if (!File.Exists(file))
                    return lines.ToArray();
                // Shared for writing, as the host tails it: a read must not refuse the plug-in's append.
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        lines.Add(line);
                }
                return lines.ToArray();
            }

            /// <summary>
            /// One pass of each memory scan over the client's image as it is now.
            /// </summary>
            public void ScanMemory()
            {
                // Attach comes first so the scans that follow read the image as it is on disk now.
                Services.GetRequiredService<ReadMemory>().Attach();
                Services.GetRequiredService<ScanCombatants>().Scan();
                Services.GetRequiredService<ScanLogBuffer>().Scan();
            }

            /// <summary>
            /// The parser reads the lines written so far (from the given one on) as live lines.
            /// </summary>
            public void Parse(int from = 0)
            {
                var mediator = Services.GetRequiredService<ParseMediator>();
                foreach (string line in Lines().Skip(from))
                {
                    // Each line is passed as not imported, with its time taken from the line
                    // itself.
                    mediator.BeforeLogLineRead(false, mediator.ParseLogDateTime(line), line);
                }
            }

            public void Dispose()
            {
                Host.Dispose();
                Services.Dispose();
                // The folder is only created once something writes into it, so it may not exist.
                if (Directory.Exists(Folder))
                    Directory.Delete(Folder, true);
            }
        }

        [Fact]
        public void SampleMessagesThroughTheMonitorBecomeLinesAndAnEncounter()
        {
            using (var n = new Network())
            {
                Directory.CreateDirectory(n.Folder);
                // The sample image is scanned first, so the combatants are known before any
                // message is read.
                File.Copy(Path.Combine(Samples, "sample.memory"), n.Image);
                n.ScanMemory();
                n.Scanner.StartScan();
                // The message file is written after scanning starts, so the running monitor picks
                // it up.
                File.WriteAllBytes(n.Source, File.ReadAllBytes(Path.Combine(Samples, "sample.messages")));
                // Polls for up to 100 × 100 ms = 10 s, until the 21 expected lines have arrived.
                for (int i = 0; i < 100 && n.Lines().Length < 21; i++)
                {
                    Thread.Sleep(100);
                }
                n.Scanner.StopScan();

                string[] lines = n.Lines();
                Assert.Equal(new[] { 1, 2, 3, 3, 3, 5, 0, 0, 6, 7, 7, 8, 10, 17, 27, 29, 10, 6, 9, 7, 11 }, lines.Select(l => int.Parse(l.Split('|')[0])));
                // Once messages have been read, the network data reports OK.
                Assert.Equal((int)NetworkValidateEnum.OK, n.Scanner.IsNetworkDataValid());
                string[] crit = lines[10].Split('|');
                Assert.Equal(new[] { "10000001", "Kai Tama", "4B", "true thrust", "40000010", "Striking Dummy", "2003", "9C40000", "0", "0" }, crit.Skip(2).Take(10));
                Assert.Equal(new[] { "50000", "50000" }, crit.Skip(24).Take(2));
                Assert.Equal(new[] { "00000002", "0" }, crit.Skip(44).Take(2));
                string[] tick = lines[12].Split('|');
                Assert.Equal(new[] { "40000010", "Striking Dummy", "DoT", "B3", "1C2" }, tick.Skip(2).Take(5));
                Assert.Equal(new[] { "10000002", "Ren Tama" }, tick.Skip(17).Take(2));

                n.Parse();
                Assert.Empty(n.Messages);
                EncounterData encounter = Assert.Single(n.Host.Encounters);
                Assert.Equal(new[] { 2500L }, encounter.Actions.Where(a => a.Critical).Select(a => a.Damage));
                Assert.Equal(new[] { 1800L }, encounter.Actions.Where(a => a.Tags != null && a.Tags.ContainsKey("DirectHit")).Select(a => a.Damage));
                Assert.Equal(new[] { 450L, 460L }, encounter.Actions.Where(a => a.SwingType == (int)SwingType.DoT).Select(a => a.Damage));
                Assert.Equal("Ren Tama", encounter.Actions.First(a => a.SwingType == (int)SwingType.DoT).Attacker);
                // Counts only the player's damaging actions, since special results carry negative
                // damage values.
                Assert.Equal(6900, encounter.Actions.Where(a => a.Attacker == ActGlobals.charName && a.Damage > 0).Sum(a => a.Damage));
                Assert.Equal("Interrupted", encounter.Actions.Single(a => a.Damage == CombatAction.NoDamage).Special);
                CombatAction death = encounter.Actions.Single(a => a.Damage == CombatAction.Death);
                Assert.Equal((ActGlobals.charName, "Striking Dummy"), (death.Attacker, death.Victim));
            }
        }

        [Fact]
        public unsafe void LinesOfTheOtherBranches()
        {
            using (var n = new Network())
            {
                // Ren is placed in the manager with PosX 1.5, so his lines show known HP and a
                // 1.50 position.
                n.Services.GetRequiredService<CombatantManager>().Combatants[Ren] = new Combatant { Name = "Ren Tama", CurrentHP = 45000, MaxHP = 45000, PosX = 1.5f };
                var aoe = new Server_ActionEffect8 { Header = new Server_ActionEffectHeader { MessageHeader = H(Ren, Server_MessageType.Ability8), ActionID = 0xB9, Sequence = 7, EffectCount = 2 } };
                aoe.TargetID[0] = Ren;
                aoe.TargetID[1] = Kai;
                // Each target owns eight effect slots, so slot 8 is the first effect on the second
                // target, Kai.
                aoe.Effects[8] = 0x0BB8000000000004;
                var list = new Server_StatusEffectList3 { MessageHeader = H(Kai, Server_MessageType.StatusEffectList3) };
                (&list.Effects.FixedElementField)[5] = new Server_StatusEffectListEntry { EffectID = 0x31, OtherInfo = 2, Duration = 1, ActorID = Ren };
                // The control message gives the effect 0x129, the amount 300 and the source
                // 0xE0000000.
                n.Send(Bytes(aoe), Control(Kai, (Server_ActorControlCategory)1540, 0x129, 300, 0xE0000000), Bytes(list),
                    Bytes(new Server_EffectResultBasic { MessageHeader = H(Kai, Server_MessageType.EffectResultBasic), RelatedActionSequence = 7, CurrentHP = 900 }),
                    Bytes(new Server_ActorControlSelf { MessageHeader = H(Kai, Server_MessageType.ActorControlSelf), category = Server_ActorControlCategory.MapEffect109, param1 = 0x8003759A, param2 = 0x00020001 }),
                    Bytes(new Server_ActorControlSelf { MessageHeader = H(Kai, Server_MessageType.ActorControlSelf), category = Server_ActorControlCategory.MapEffect109, param2 = 0x01000002 }));

                // The last field of each line is cut off before matching.
                string[] lines = n.Lines().Select(l => l.Substring(0, l.LastIndexOf('|'))).ToArray();
                Assert.Equal(6, lines.Length);
                // The AoE writes one line per target, and for Ren, who has no effect, the line
                // shows 0|0.
                Assert.Matches(@"^8\|[^|]+\|10000002\|Ren Tama\|B9\|adloquium\|10000002\|Ren Tama\|0\|0\|", lines[0]);
                Assert.Contains("|45000|45000|0|0|||1.50|0.00|0.00|0.00|45000|45000|0|0|||1.50|0.00|0.00|0.00|00000007|0", lines[0]);
                // Kai's line shows the effect from slot 8, followed by sequence 00000007 and
                // target index 1.
                Assert.Matches(@"\|10000001\|\|4\|BB80000\|(0\|){14}(\|){10}45000\|45000\|0\|0\|\|\|1\.50\|0\.00\|0\.00\|0\.00\|00000007\|1$", lines[1]);
                // The amount 300 is written in hex as 12C.
                Assert.Matches(@"^10\|[^|]+\|10000001\|\|HoT\|129\|12C(\|){11}E0000000\|\|0\|", lines[2]);
                // The five empty slots ahead of slot 5 show as fifteen zeros. The id 0x31 and
                // OtherInfo 2 are joined as 20031, and duration 1.0f is written as its IEEE 754
                // bits 3F800000.
                Assert.EndsWith("|10000001||" + string.Concat(Enumerable.Repeat("0|", 15)) + "20031|3F800000|10000002" + string.Concat(Enumerable.Repeat("|0", 72)), lines[3]);
                Assert.StartsWith("243|", lines[3]);
                // The line carries the sequence 7 of the AoE that the result belongs to.
                Assert.Matches(@"^27\|[^|]+\|10000001\|\|00000007\|900(\|){8}$", lines[4]);
                // Of the two map-effect messages only the second one, whose param1 is 0, writes a
                // line, which is why there are six lines.
                Assert.Matches(@"^20\|[^|]+\|0\|1000002\|0\|0\|0\|0$", lines[5]);
            }
        }

        [Fact]
        public void DispatchByOpcodeRefusesShortMessagesAndTellsSubscribers()
        {
            using (var n = new Network())
            {
                var received = new ConcurrentQueue<int>();
                var parsed = new ConcurrentQueue<(uint, int, string)>();
                IDataSubscription subscription = n.Services.GetRequiredService<IDataSubscription>();
                subscription.NetworkReceived += (connection, epoch, message) => received.Enqueue(message.Length);
                subscription.ParsedLogLine += (sequence, type, line) => parsed.Enqueue((sequence, type, line));
                // Nothing has been sent yet.
                Assert.Equal((int)NetworkValidateEnum.NoDataReceived, n.Scanner.IsNetworkDataValid());

                byte[] hp = Bytes(new Server_UpdateHpMpTp { MessageHeader = H(Kai, Server_MessageType.UpdateHpMpTp), CurrentHp = 1234, CurrentMp = 5678 });
                byte[] unknown = Bytes(H(Kai, (Server_MessageType)0x7777));
                // Sends a 13-byte update that is one byte short, an 8-byte header of an unknown
                // type, 3 bytes, and then two full 14-byte updates.
                n.Send(hp.Take(hp.Length - 1).ToArray(), unknown, new byte[3], hp, hp);

                string[] lines = n.Lines();
                // Only the two full updates become lines, so short messages and unknown types
                // write nothing.
                Assert.Equal(2, lines.Length);
                Assert.StartsWith("29|", lines[0]);
                Assert.Contains("|10000001||1234||5678|", lines[0]);
                Assert.Equal((int)NetworkValidateEnum.OK, n.Scanner.IsNetworkDataValid());
                for (int i = 0; i < 50 && (parsed.Count < 2 || received.Count < 5); i++)
                {
                    Thread.Sleep(20);
                }
                // All five messages still reach NetworkReceived, whatever their length or type.
                Assert.Equal(new[] { 3, 8, 13, 14, 14 }, received.OrderBy(x => x));
                Assert.Equal(new uint[] { 1, 2 }, parsed.Select(x => x.Item1).OrderBy(x => x));
                Assert.All(parsed, x => Assert.Equal((29, lines[0].Split('|')[2]), (x.Item2, x.Item3.Split('|')[0])));
            }
        }

        [Fact]
        public unsafe void BuffsAreKeptOnTheKnownCombatant()
        {
            using (var n = new Network())
            {
                var dummy = new Combatant { Name = "Striking Dummy" };
                n.Services.GetRequiredService<CombatantManager>().Combatants[Dummy] = dummy;
                var list = new Server_StatusEffectList { MessageHeader = H(Dummy, Server_MessageType.StatusEffectList) };
                (&list.Effects.FixedElementField)[0] = new Server_StatusEffectListEntry { EffectID = 0xB3, Duration = -27, ActorID = Ren };
                n.Send(Bytes(list), EffectResult(Dummy, 2, 0x31, Kai), EffectResult(Dummy, 40, 0x32, Kai), EffectResult(Kai, 1, 0x33, Ren));

                // The list fills every one of the 30 slots.
                Assert.Equal(30, dummy.NetworkBuffs.Length);
                // The negative duration -27 is stored as 27.
                Assert.Equal((0xB3, 27f, Ren), (dummy.NetworkBuffs[0].BuffID, dummy.NetworkBuffs[0].Duration, dummy.NetworkBuffs[0].ActorID));
                Assert.Equal((0x31, 15f, Kai), (dummy.NetworkBuffs[2].BuffID, dummy.NetworkBuffs[2].Duration, dummy.NetworkBuffs[2].ActorID));
                Assert.DoesNotContain(dummy.NetworkBuffs, b => b.BuffID == 0x32);
                // Index 40 is outside the 30 slots, so that effect is dropped and a 246 line
                // reports it.
                Assert.Contains(n.Lines(), l => l.StartsWith("246|") && l.Contains("invalid status index 40"));

                // A timer change finds the buff by id and keeps its source; a buff not held is not added.
                n.Send(Control(Dummy, Server_ActorControlCategory.StatusEffectTimeChange22, 1, 0xB3, 20), Control(Dummy, Server_ActorControlCategory.StatusEffectTimeChange22, 1, 0x99, 20));
                // The timer change stores its third parameter, 20, as BuffExtra.
                Assert.Equal((0xB3, Ren, (ushort)20), (dummy.NetworkBuffs[0].BuffID, dummy.NetworkBuffs[0].ActorID, dummy.NetworkBuffs[0].BuffExtra));
                Assert.DoesNotContain(dummy.NetworkBuffs, b => b?.BuffID == 0x99);

                // A new list replaces every slot.
                n.Send(Bytes(new Server_StatusEffectList { MessageHeader = H(Dummy, Server_MessageType.StatusEffectList) }));
                // An empty list sets every slot to id 0, leaving no slot null.
                Assert.All(dummy.NetworkBuffs, b => Assert.Equal(0, b.BuffID));
            }
        }

        [Fact]
        public unsafe void SignsAndWaymarksAreRecorded()
        {
            using (var n = new Network())
            {
                NetworkMarkerManager markers = n.Services.GetRequiredService<NetworkMarkerManager>();
                byte[] Sign(uint target, byte sign, uint placer, Server_ActorControlCategory category = Server_ActorControlCategory.SetTargetSign502)
                    => Bytes(new Server_ActorControlTarget { MessageHeader = H(Kai, Server_MessageType.ActorControlTarget), category = category, param1 = sign, param2 = placer, TargetID = target });
                byte[] Waymark(WaymarkType waymark, Server_Waymark.WaymarkStatus status, int x)
                    => Bytes(new Server_Waymark { MessageHeader = H(Kai, Server_MessageType.Waymark), Waymark = waymark, Status = status, PosX = x, PosZ = -3000 });

                // Ren's sign 3 replaces the dummy's sign 3, and the Targetable54 category places
                // no sign.
                n.Send(Sign(Dummy, 3, 0xE0000000), Sign(Ren, 4, Kai), Sign(Ren, 3, Kai), Sign(Kai, 5, Kai, Server_ActorControlCategory.Targetable54));
                Assert.Equal((Ren, Kai), (markers.Signs[3].TargetID, markers.Signs[3].ActorID));
                Assert.Equal(new byte[] { 3, 4 }, markers.Signs.Keys.OrderBy(x => x));
                // A sign aimed at 0xE0000000 clears sign 4.
                n.Send(Sign(0xE0000000, 4, 0));
                Assert.Equal(new byte[] { 3 }, markers.Signs.Keys);

                n.Send(Waymark(WaymarkType.A, Server_Waymark.WaymarkStatus.On, 12500), Waymark(WaymarkType.One, Server_Waymark.WaymarkStatus.On, 1000));
                // Positions are sent in thousandths, so 12500 and -3000 become 12.5 and -3.
                Assert.Equal((12.5f, 0f, -3f), (markers.Waymarks[WaymarkType.A].PosX, markers.Waymarks[WaymarkType.A].PosY, markers.Waymarks[WaymarkType.A].PosZ));
                // Turning a waymark Off removes its entry.
                n.Send(Waymark(WaymarkType.A, Server_Waymark.WaymarkStatus.Off, 0));
                Assert.Equal(new[] { WaymarkType.One }, markers.Waymarks.Keys);

                // Status bits 0 and 2 are set, which selects A and C.
                var preset = new Server_PresetWaymark { MessageHeader = H(Ren, Server_MessageType.PresetWaymark), WaymarkStatus = 0b101 };
                preset.PosX[2] = -7250;
                n.Send(Bytes(preset));
                // The preset replaces all waymarks, so One is gone and A comes back.
                Assert.Equal(new[] { WaymarkType.A, WaymarkType.C }, markers.Waymarks.Keys.OrderBy(x => x).ToArray());
                // PosX -7250 becomes -7.25, and the sender becomes the waymark's actor.
                Assert.Equal((-7.25f, Ren), (markers.Waymarks[WaymarkType.C].PosX, markers.Waymarks[WaymarkType.C].ActorID));
                // Signs and waymarks change only the marker manager and write no log lines.
                Assert.Empty(n.Lines());
            }
        }
    }
}
