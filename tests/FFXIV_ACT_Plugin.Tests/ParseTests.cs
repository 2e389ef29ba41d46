/*
 * Drives the plug-in's parsing through its dependency-injection container and checks the combat
 * data and state it produces. L and Act build raw pipe-delimited log lines timed as offsets from
 * one start instant, and Setup supplies the zone, player, combatants and party that later lines
 * refer to. Each test owns a Parser, which builds a new service provider, subscribes to the
 * settings manager's exception messages before any line is read, and disposes the host window and
 * services at the end. Tests either send lines through the mediator's BeforeLogLineRead as the
 * host does, or run one strategy directly on the Parser's own EnvironmentState to inspect its
 * effect on state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Parse;
using FFXIV_ACT_Plugin.Parse.ParseStrategy;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace FFXIV_ACT_Plugin.Tests
{
    public class ParseTests
    {
        /// <summary>
        /// Combatant ids in the hex form log lines use; the Combatants lookups below use the same
        /// values as numbers, such as 0x10000002 for A.
        /// </summary>
        private const string P = "10000001", A = "10000002", B = "10000003", S = "10000009", D = "40000010";
        /// <summary>
        /// Every line's timestamp is an offset in seconds from this instant, so the Clean calls
        /// below can be given times on the same scale.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 5, 1, 20, 0, 0);

        /// <summary>
        /// Joins the numeric type, the timestamp to the millisecond, the fields and a literal
        /// trailing hash field with pipes; for example L(1, 0, "84", "New Gridania") gives type 1,
        /// T0's timestamp, 84, the zone name and hash.
        /// </summary>
        private static string L(int type, double sec, params string[] fields) => $"{type}|{T0.AddSeconds(sec):yyyy-MM-ddTHH:mm:ss.fff}|{string.Join("|", fields)}|hash";

        /// <summary>
        /// An action effect line (type 7): source, action, target and the first effect's two fields.
        /// </summary>
        private static string Act(double sec, string source, string action, string target, string effect = "0", string value = "0")
        {
            // A type 7 line carries 44 fields, all "0" unless set below; a type 7 line with only
            // one field is rejected as too short, as the BadLines theory checks.
            var f = Enumerable.Repeat("0", 44).ToArray();
            // Index 3, the action name, stays "0", yet the tests expect names such as true thrust,
            // so the recorded name is looked up from the action id in index 2.
            f[0] = source; f[1] = "src"; f[2] = action; f[4] = target; f[5] = "tgt"; f[6] = effect; f[7] = value;
            f[22] = "400000"; f[23] = "500000";
            return L(7, sec, f);
        }

        /// <summary>
        /// The state each scenario starts from: a zone change, the primary player, five combatants
        /// added, and a party line. Source and target ids must be known before later lines use
        /// them, since an unknown id gives a lookup error, as the BadLines theory shows.
        /// </summary>
        private static readonly string[] Setup =
        {
            L(1, 0, "84", "New Gridania"),
            L(2, 0, P, "Kaelen Drake"),
            L(3, 0, P, "Kaelen Drake", "16", "5A", "0", "28", "Jenova", "0", "0", "120000", "120000"),
            L(3, 0, A, "Aria Lune", "1C", "5A", "0", "36", "Faerie", "0", "0", "100000", "100000"),
            L(3, 0, B, "Bran Oak", "13", "5A", "0", "36", "Faerie", "0", "0", "100000", "100000"),
            L(3, 0, S, "Sten Far", "13", "5A", "0", "36", "Faerie", "0", "0", "100000", "100000"),
            L(3, 0, D, "Striking Dummy", "0", "5A", "0", "0", "", "541", "0", "500000", "500000"),
            L(5, 0, "2", P, A, B),
        };

        /// <summary>
        /// The plug-in's services and a host window, with the parser's exception messages collected.
        /// </summary>
        private sealed class Parser : IDisposable
        {
            /// <summary>
            /// A new container per Parser, so each test starts from its own services and
            /// subscriptions.
            /// </summary>
            public readonly ServiceProvider Services = CompositionRoot.Build();
            public readonly List<string> Messages = new List<string>();
            public readonly FormActMain Host = new FormActMain();
            public readonly EnvironmentState State = new EnvironmentState();

            public Parser(ParseFilterMode filter = ParseFilterMode.All)
            {
                var settings = Services.GetRequiredService<ISettingsManager>();
                // Subscribed before any line is read so every exception message the parser reports
                // is collected; tests assert that Messages is empty or holds exactly one entry.
                settings.ExceptionMessageAdded += (s, m) => Messages.Add(m);
                // The filter decides whose actions are recorded; PartyFilter checks three of the
                // modes.
                settings.UpdateParseSettings(new ParseSettings { ParseFilter = filter });
            }

            /// <summary>
            /// Sends each line through the mediator with true as the first argument and returns the
            /// formatted display line and type of the last line only; with no lines it returns an
            /// empty line and type 0.
            /// </summary>
            public (string line, int type) Read(params string[] lines)
            {
                var mediator = Services.GetRequiredService<ParseMediator>();
                var result = (line: "", type: 0);
                foreach (string line in lines)
                {
                    result = mediator.BeforeLogLineRead(true, mediator.ParseLogDateTime(line), line);
                }
                return result;
            }

            /// <summary>
            /// Runs the strategy that the factory picks for the line on this test's own state.
            /// </summary>
            public void Parse(string line)
            {
                string[] data = line.Split('|');
                // Bypasses the mediator: the factory picks the strategy from the numeric type in
                // field 0, and it runs on this Parser's State, not the mediator's, so tests can
                // inspect that state directly. The split array still holds the type and timestamp
                // in its first two fields.
                Services.GetRequiredService<ParseStrategyFactory>().GetParseStrategy((LogMessageType)int.Parse(data[0]))
                    .Parse(State, Services.GetRequiredService<ParseMediator>().ParseLogDateTime(line), data);
            }

            /// <summary>
            /// The actions of all encounters the host has recorded, flattened in encounter order.
            /// </summary>
            public List<CombatAction> Actions => Host.Encounters.SelectMany(e => e.Actions).ToList();

            public void Dispose()
            {
                // The host window is disposed before the container.
                Host.Dispose();
                Services.Dispose();
            }
        }

        [Fact]
        public void SampleLogBecomesOneEncounter()
        {
            using (var p = new Parser())
            {
                // Five levels up from the test's base directory, then into the samples folder.
                string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "samples", "sample.log");
                // ToList reads the whole file before any assert; display keeps each line's result
                // in order, so display[0] belongs to the first line.
                var display = File.ReadLines(sample).Select(line => p.Read(line)).ToList();

                Assert.Empty(p.Messages);
                Assert.Equal((int)LogMessageType.ChangeZone, display[0].type);
                // The display form puts the time in brackets, then the type name, then the
                // two-digit type number and the fields joined by colons.
                Assert.StartsWith("[20:00:00.000] ChangeZone 01:84:New Gridania", display[0].line);
                EncounterData encounter = Assert.Single(p.Host.Encounters);
                Assert.Equal("New Gridania", encounter.ZoneName);
                Assert.False(p.Host.InCombat);
                // The primary player's actions are recorded under the attacker name YOU.
                var you = encounter.Actions.Where(a => a.Attacker == "YOU" && a.Damage > 0).ToList();
                Assert.Equal(12500, you.Sum(a => a.Damage));
                Assert.Equal(new[] { "true thrust" }, you.Where(a => a.Critical).Select(a => a.AttackType));
                Assert.Equal(new[] { "vorpal thrust" }, you.Where(a => a.Tags.ContainsKey("DirectHit")).Select(a => a.AttackType));
                Assert.Equal(2100, encounter.Actions.Where(a => a.Attacker == "Aria Lune" && a.SwingType == (int)SwingType.DoT).Sum(a => a.Damage));
                Assert.Equal(3000, encounter.Actions.Single(a => a.SwingType == (int)SwingType.Healing && a.Damage > 0).Damage);
                // CombatAction.Death and CombatAction.NoDamage are marker values held in Damage,
                // not amounts.
                Assert.Equal("Aria Lune", encounter.Actions.Single(a => a.Damage == CombatAction.Death).Victim);
                Assert.Equal("Cancelled", encounter.Actions.Single(a => a.AttackType == "ruin" && a.Damage == CombatAction.NoDamage).Special);
            }
        }

        [Fact]
        public void EachStrategyDoesItsJob()
        {
            using (var p = new Parser())
            {
                foreach (string line in Setup)
                {
                    p.Parse(line);
                }
                EnvironmentState s = p.State;
                // The zone id field in the line is hex, so "84" is stored as 0x84.
                Assert.Equal(0x84u, s.ZoneId);
                Assert.Equal("New Gridania", p.Host.CurrentZone);
                Assert.Equal(0x10000001u, s.PlayerId);
                CombatantState aria = s.Combatants[0x10000002];
                Assert.Equal(("Aria Lune", Job.Sch, "Faerie", 100000u), (aria.Name, aria.Job, aria.WorldName, aria.MaxHp));
                // PartyCount follows the count field of the party line (2), while PartyMembers
                // holds all three ids listed after it.
                Assert.Equal(2, s.PartyCount);
                Assert.Equal(new uint[] { 0x10000001, 0x10000002, 0x10000003 }, s.PartyMembers);

                // A type 6 cast line records the cast's target on the caster's state.
                p.Parse(L(6, 1, A, "Aria Lune", "45CD", "Ruin", D, "Striking Dummy", "2.50"));
                Assert.Equal(0x40000010u, aria.ActionCasts.Single().TargetId);

                CombatantState dummy = s.Combatants[0x40000010];
                // An action hit followed by a type 12 status gain from the same source: the dummy
                // gets the status with its 30-second duration and one simulated-damage entry named
                // bio.
                p.Parse(Act(2, A, "45C8", D, "0000000E", "00B30000"));
                p.Parse(L(12, 2, "B3", "Bio", "30.00", A, "Aria Lune", D, "Striking Dummy", "0"));
                Assert.Equal(30, dummy.StatusEffects.Single(x => x.StatusId == 0xB3).Duration);
                Assert.Equal("bio", dummy.SimulatedDamage.Single().ActionName);

                // A type 10 DoT tick with status 0 and amount 2BC (hex for 700) is not turned into
                // an action at once; it waits in DeferredEvents with the source id taken from the
                // last field.
                p.Parse(L(10, 3, D, "Striking Dummy", "DoT", "0", "2BC", "1", "2", "0", "0", "0", "0", "0", "0", "0", "0", A));
                Assert.Equal((DeferredEvent.EventType.DoT, 700u, 0x10000002u), (dummy.DeferredEvents[0].Type, dummy.DeferredEvents[0].Amount, dummy.DeferredEvents[0].SourceId));

                // A type 13 loss of the same status removes it from the dummy.
                p.Parse(L(13, 4, "B3", "Bio", "0.00", A, "Aria Lune", D, "Striking Dummy", "0"));
                Assert.Empty(dummy.StatusEffects);

                // A type 0 line of kind 0039 with this text sets EchoBuff to the percentage the
                // text names, 20.
                p.Parse(L(0, 5, "0039", "", "Maximum HP, damage dealt, and spell-based HP restoration have been increased by 20%."));
                Assert.Equal(20, s.EchoBuff);
                // Type 35 lines are passed on as exception messages that end with their text.
                p.Parse(L(35, 5, "a debug note"));
                Assert.Contains(p.Messages, m => m.EndsWith("a debug note"));
                // A damage action from the player starts combat; the 0038 line with text "end"
                // later ends it.
                p.Parse(Act(5, P, "4B", D, "00022003", "17700000"));
                Assert.True(p.Host.InCombat);
                // A type 11 line records a death action whose victim is the first combatant named
                // on it.
                p.Parse(L(11, 6, A, "Aria Lune", D, "Striking Dummy"));
                Assert.Equal("Aria Lune", p.Actions.Single(a => a.Damage == CombatAction.Death).Victim);
                p.Parse(L(0, 7, "0038", "", "end"));
                Assert.False(p.Host.InCombat);

                // A removed combatant is purged a minute later; the others stay.
                p.Parse(L(4, 10, D, "Striking Dummy", "0", "5A", "0", "0"));
                // The dummy is removed at second 10; Clean at second 20 keeps it and Clean at
                // second 75, 65 seconds after removal, drops it, while a combatant never removed
                // stays.
                s.Clean(T0.AddSeconds(20));
                Assert.True(s.Combatants.ContainsKey(0x40000010));
                s.Clean(T0.AddSeconds(75));
                Assert.False(s.Combatants.ContainsKey(0x40000010));
                Assert.True(s.Combatants.ContainsKey(0x10000002));
            }
        }

        /// <summary>
        /// Each bad line must yield exactly one exception message, and the zone line read after it
        /// must still apply.
        /// </summary>
        [Theory]
        [InlineData("no delimiter", "missing field delimieter. Line=no delimiter")]
        [InlineData("XX|2024-05-01T20:00:09|1|hash", "Bad LogMessageType: XX|2024-05-01T20:00:09|1|hash")]
        [InlineData("1|yesterday|84|hash", "Bad Timestamp: 1|yesterday|84|hash")]
        [InlineData("99|2024-05-01T20:00:09|1|hash", "Exception: System.NotImplementedException: Unsupported LogMessageType 99.")]
        [InlineData("7|2024-05-01T20:00:09|10000001|hash", "LineFormat error in Parse(): Line too short.")]
        [InlineData("3|2024-05-01T20:00:09|ZZ|x|16|5A|0|28|J|0|0|1|1|hash", "LineParse error in Parse(): Cannot parse Combatant Id.")]
        [InlineData("13|2024-05-01T20:00:09|B3|Bio|0|10000002|A|4000FFFF|D|hash", "Lookup error in Parse(): Cannot find Target Id 4000FFFF in current state.")]
        [InlineData("0|2024-05-01T20:00:09|0038|hash", "Exception: System.IndexOutOfRangeException")]
        public void BadLinesGiveAnExceptionMessageAndParsingGoesOn(string line, string message)
        {
            using (var p = new Parser())
            {
                p.Read(line);
                // The recovery line at second 10 must still set the zone, showing reading goes on
                // after the bad line.
                p.Read(L(1, 10, "85", "Old Gridania"));

                // Drops everything up to and including the message's first space before comparing
                // its start.
                Assert.StartsWith(message, p.Messages.Single().Substring(p.Messages[0].IndexOf(' ') + 1));
                Assert.Equal("Old Gridania", p.Host.CurrentZone);
            }
        }

        [Fact]
        public void EffectEntriesOfDamageAndHealLines()
        {
            using (var p = new Parser())
            {
                p.Read(Setup);
                // Three type 7 lines: a player hit, a player action whose effect comes back as a
                // miss, and a heal from A onto the player.
                p.Read(Act(1, P, "4B", D, "00124003", "10004001"), Act(2, P, "4E", D, "00000001", "0"), Act(3, A, "B9", P, "00200004", "0BB80000"));

                CombatAction hit = p.Actions[0];
                Assert.Equal(((int)SwingType.Damage, "true thrust", "Piercing (Fire)", 0x11000L, false), (hit.SwingType, hit.AttackType, hit.DamageType, hit.Damage, hit.Critical));
                // The Job tag comes from the job field of the player's combatant line in Setup.
                Assert.Equal(("YOU", "Striking Dummy", "True", "Drg"), (hit.Attacker, hit.Victim, hit.Tags["DirectHit"], hit.Tags["Job"]));
                Assert.Equal((CombatAction.Miss, "Miss"), (p.Actions[1].Damage, p.Actions[1].Special));
                CombatAction heal = p.Actions[2];
                // A heal is recorded with the healed amount in Damage, and its victim is YOU
                // because the target is the primary player.
                Assert.Equal(((int)SwingType.Healing, "adloquium", 3000L, true, "Aria Lune", "YOU"), (heal.SwingType, heal.AttackType, heal.Damage, heal.Critical, heal.Attacker, heal.Victim));
            }
        }

        [Fact]
        public void DoTTicksAreSimulatedFromTheStatus()
        {
            using (var p = new Parser())
            {
                p.Read(Setup);
                // Bio is applied to the dummy by its action and status lines before any tick
                // arrives.
                p.Read(Act(1, A, "45C8", D, "0000140E", "00B30000"), L(12, 1, "B3", "Bio", "30.00", A, "Aria Lune", D, "Striking Dummy", "0"));
                // A combined tick (status 0) goes to the Bio state once a later line arrives.
                p.Read(L(10, 2, D, "Striking Dummy", "DoT", "0", "2BC", "1", "2"), L(1, 2.5, "84", "New Gridania"));
                // The simulated tick carries the status name with (*) and Bio's source as
                // attacker; its amount is an estimate, so only a range is checked.
                CombatAction tick = p.Actions.Single();
                Assert.Equal(((int)SwingType.DoT, "bio (*)", "Aria Lune"), (tick.SwingType, tick.AttackType, tick.Attacker));
                Assert.InRange(tick.Damage, 1, 100);

                // A tick left waiting past the timeout is still reported as a DoT, with no source.
                p.Read(L(10, 3, D, "Striking Dummy", "DoT", "0", "1F4", "1", "2"), L(1, 9, "84", "New Gridania"));
                // The tick of 1F4 (hex for 500) at second 3 is followed by a line only at second
                // 9, so it is reported with its logged amount.
                CombatAction expired = p.Actions.Last();
                Assert.Equal(((int)SwingType.DoT, 500L, "Unknown"), (expired.SwingType, expired.Damage, expired.Attacker));
            }
        }

        [Fact]
        public void DoTTickOfAHighPotencyEstimateKeepsTheEstimate()
        {
            using (var p = new Parser())
            {
                p.Read(Setup);
                // The Ruin hit with a logged amount comes first, then Bio is applied; the tick at
                // second 3 is resolved by the zone line at 3.5.
                p.Read(Act(1, A, "45CD", D, "00000003", "C3500000"), Act(2, A, "45C8", D, "0000000E", "00B30000"), L(12, 2, "B3", "Bio", "30.00", A, "Aria Lune", D, "Striking Dummy", "0"));
                p.Read(L(10, 3, D, "Striking Dummy", "DoT", "0", "2BC", "1", "2"), L(1, 3.5, "84", "New Gridania"));

                // Bio's potency 20 times the potency per point of the Ruin hit: the base keeps to
                // the estimate, within the step of the logged low byte.
                CombatAction tick = p.Actions.Single(a => a.SwingType == (int)SwingType.DoT);
                // Bio's DoT potency is 20, as ResourceTests checks, so this is the tick base the
                // measured potency per point predicts.
                double estimate = 20 * (double)tick.Tags["potency"];
                Assert.InRange(estimate, 0x1001, 0xFFFF);
                // The logged base may differ from the estimate by up to 128 either way.
                Assert.InRange((uint)tick.Tags["dotbase"], estimate - 128, estimate + 128);
            }
        }

        [Fact]
        public void ClearedLiveStateIsStillCleaned()
        {
            using (var p = new Parser())
            {
                // Resolved once so every line and the clear below go to the same mediator.
                var mediator = p.Services.GetRequiredService<ParseMediator>();
                void ReadLive(params string[] lines)
                {
                    foreach (string line in lines)
                    {
                        // Unlike Read, passes false as BeforeLogLineRead's first argument.
                        mediator.BeforeLogLineRead(false, mediator.ParseLogDateTime(line), line);
                    }
                }
                ReadLive(Setup);
                // Called as the host's clear event would be, between the setup and the tick.
                mediator.OnClear(null, EventArgs.Empty);
                // The tick at second 3 and the next line only at second 9 give the same wait as in
                // the DoT test above.
                ReadLive(L(10, 3, D, "Striking Dummy", "DoT", "0", "1F4", "1", "2"), L(1, 9, "84", "New Gridania"));

                // The waiting tick expires at the next clean and is reported with no source.
                Assert.Equal(500L, p.Actions.Single(a => a.SwingType == (int)SwingType.DoT).Damage);
            }
        }

        [Fact]
        public void PartnerStatusIsLinkedToItsSourcesActionOrAddedWithoutOne()
        {
            using (var p = new Parser())
            {
                foreach (string line in Setup)
                {
                    p.Parse(line);
                }
                // The player's own action aimed at itself, then a status whose source id 10000099
                // is no known combatant; the status is still added to its target, with no linked
                // action.
                p.Parse(Act(1, P, "3E7C", P, "0000000F", "071D0000"));
                p.Parse(L(12, 1, "839", "Standard Finish", "60.00", "10000099", "Nobody", A, "Aria Lune", "0"));
                Assert.Null(p.State.Combatants[0x10000002].StatusEffects.Single(x => x.StatusId == 0x839).ActionEffect);

                // The caster's own status comes with an action aimed at another target.
                p.Parse(Act(2, B, "3E7C", D, "0000000F", "071D0000"));
                // B's action went to the dummy, yet B's status on S is linked to that action by
                // its source id.
                p.Parse(L(12, 2, "839", "Standard Finish", "60.00", B, "Bran Oak", S, "Sten Far", "0"));
                Assert.Equal(0x10000003u, p.State.Combatants[0x10000009].StatusEffects.Single().ActionEffect.SourceId);
            }
        }

        [Theory]
        [InlineData(ParseFilterMode.All, "Bran Oak,Sten Far,YOU")]
        [InlineData(ParseFilterMode.PartyOnly, "YOU")]
        [InlineData(ParseFilterMode.AllianceOnly, "Bran Oak,YOU")]
        public void PartyFilter(ParseFilterMode mode, string attackers)
        {
            using (var p = new Parser(mode))
            {
                p.Read(Setup);
                // P, B and S each hit the dummy once with the same effect; only the filter decides
                // which of them are recorded.
                p.Read(Act(1, P, "4B", D, "00020003", "03E80000"), Act(2, B, "4B", D, "00020003", "03E80000"), Act(3, S, "4B", D, "00020003", "03E80000"));

                // Attacker names are sorted before joining, so the expected strings do not depend
                // on the order actions were recorded in.
                Assert.Equal(attackers, string.Join(",", p.Actions.Select(a => a.Attacker).OrderBy(a => a)));
            }
        }

        [Fact]
        public void LogWriterLinesAreReadBackByTheParser()
        {
            using (var p = new Parser())
            {
                // A unique temp folder per run, deleted at the end.
                string folder = Path.Combine(Path.GetTempPath(), "parse-tests-" + Guid.NewGuid().ToString("N"));
                var writer = p.Services.GetRequiredService<LogOutput>();
                // The folder is set before any write so the log file is created in it.
                p.Services.GetRequiredService<ISettingsManager>().UpdateMemoryScanSettings(new MemoryScanSettings { LogFileFolder = folder });
                writer.WriteLine(LogMessageType.ChangeZone, T0, "84|New Gridania");
                // The traced note becomes the second line of the same file, as the line count
                // below shows.
                p.Services.GetRequiredService<ACTLogTraceListener>().WriteLine("traced note");

                // The file name is derived from the line's timestamp, so T0 finds the file just
                // written.
                string[] lines = File.ReadAllLines(writer.GetLogFileName(T0));
                Assert.Equal(2, lines.Length);
                // Written lines carry a UTC offset on the timestamp and a 16-digit lowercase hex
                // hash in place of the literal hash used by L.
                Assert.Matches(@"^1\|2024-05-01T20:00:00\.000[+-]\d\d:\d\d\|84\|New Gridania\|[0-9a-f]{16}$", lines[0]);
                // Read back, the zone line sets the zone and the traced line comes out as one
                // exception message.
                p.Read(lines);
                Assert.Equal("New Gridania", p.Host.CurrentZone);
                Assert.EndsWith("traced note", p.Messages.Single());
                // Recursive delete removes the folder together with the log file.
                Directory.Delete(folder, true);
            }
        }
    }
}
