/*
 * Each pass first reads the zone, then the 512-slot combatant table, then the party, all through
 * ReadMemory, and compares them with what the last pass saw (_zoneId, _primaryPlayerId,
 * _partySize, _partyMembers and the CombatantManager dictionary). The zone goes first because
 * zoneChanged is then used to force the player, every combatant and the party to be written again.
 * Every line goes through Write, so each reaches both the log output and DataEvent with the same
 * timestamp. Run repeats the pass every 100 ms and logs any exception instead of stopping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory.Models.Global;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Memory
{
    /// <summary>
    /// Each pass reads the zone, the combatant table and the party, keeps CombatantManager up to
    /// date and writes what changed as log lines and DataSubscription events. The first entry of
    /// the table is the primary player. A new zone erases the parser's state, so after one every
    /// combatant, the player and the party are written again.
    /// </summary>
    public class ScanCombatants : SubsystemBase
    {
        /// <summary>
        /// Number of table entries read each pass; a zero entry is an empty slot and is skipped.
        /// </summary>
        private const int CombatantTableSlots = 512;

        private readonly ReadMemory _readMemory;
        private readonly CombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;
        private readonly DataSubscription _dataSubscription;
        private readonly ITerritoryList _territoryList;
        private readonly IWorldList _worldList;
        /// <summary>
        /// State from the previous pass; _zoneId starts at 0, so the first pass that reads a
        /// nonzero zone counts as a zone change.
        /// </summary>
        private uint _zoneId;
        private uint _primaryPlayerId;
        private uint[] _partyMembers = new uint[0];
        private int _partySize;

        public ScanCombatants(ReadMemory readMemory, CombatantManager combatantManager, ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, DataSubscription dataSubscription, ITerritoryList territoryList, IWorldList worldList)
        {
            _readMemory = readMemory;
            _combatantManager = combatantManager;
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
            _dataSubscription = dataSubscription;
            _territoryList = territoryList;
            _worldList = worldList;
        }

        internal override void Run()
        {
            while (!Abort)
            {
                try
                {
                    Scan();
                }
                catch (Exception ex)
                {
                    // The exception text is flattened to one trace line, and the loop carries on
                    // with the next pass.
                    Trace.WriteLine("Error scanning combatants: " + ex.ToString().Replace(Environment.NewLine, " "), "FFXIV_ACT_Plugin");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// One pass; nothing while there is no client.
        /// </summary>
        public void Scan()
        {
            if (_readMemory.ClientMode == FFXIVClientMode.Unknown)
                return;
            // A single timestamp is shared by every line written in this pass.
            DateTime now = DateTime.Now;

            uint zoneId = _readMemory.ReadZoneId();
            bool zoneChanged = zoneId != _zoneId;
            if (zoneChanged)
            {
                _zoneId = zoneId;
                string zoneName = _territoryList.GetTerritoryNameById(zoneId);
                Write(LogMessageType.ChangeZone, now, _logFormat.FormatChangeZoneMessage(zoneId, zoneName));
                _dataSubscription.OnZoneChanged(zoneId, zoneName);
            }

            IntPtr[] table = _readMemory.ReadCombatantTable(CombatantTableSlots);
            var combatants = new List<Combatant>();
            var ids = new HashSet<uint>();
            Combatant player = null;
            for (int i = 0; i < table.Length; i++)
            {
                Combatant combatant = table[i] == IntPtr.Zero ? null : _readMemory.ReadCombatant(table[i]);
                // Skips unread slots, ids 0 and 0xE0000000, and repeated ids (HashSet.Add returns
                // false); if slots 3 and 7 both hold id 0x10, only slot 3's read is kept.
                if (combatant == null || combatant.ID == 0 || combatant.ID == 0xE0000000 || !ids.Add(combatant.ID))
                    continue;
                combatants.Add(combatant);
                // The player is taken only from slot 0; if that slot is filtered out, player stays
                // null and no ChangePrimaryPlayer line is written this pass.
                if (i == 0)
                    player = combatant;
            }

            // Written again after a zone change even when the id is the same, because the new zone
            // clears the parser's state.
            if (player != null && (player.ID != _primaryPlayerId || zoneChanged))
            {
                _primaryPlayerId = player.ID;
                Write(LogMessageType.ChangePrimaryPlayer, now, _logFormat.FormatChangePrimaryPlayerMessage(player.ID, player.Name));
                _dataSubscription.OnPrimaryPlayerChanged();
            }

            foreach (Combatant read in combatants)
            {
                Combatant known = _combatantManager.GetCombatantById(read.ID);
                if (known == null)
                {
                    // The object just read is stored as is, so later passes update this same
                    // instance.
                    _combatantManager.Combatants[read.ID] = read;
                    WriteCombatant(LogMessageType.AddCombatant, now, read);
                    _dataSubscription.OnCombatantAdded(read);
                    continue;
                }
                // A known combatant keeps its object, and so its NetworkBuffs.
                bool changed = known.Name != read.Name || known.Job != read.Job || known.Level != read.Level || known.OwnerID != read.OwnerID;
                known.Name = read.Name;
                known.Job = read.Job;
                known.Level = read.Level;
                known.OwnerID = read.OwnerID;
                known.CurrentHP = read.CurrentHP;
                known.MaxHP = read.MaxHP;
                known.CurrentMP = read.CurrentMP;
                known.PosX = read.PosX;
                known.PosY = read.PosY;
                known.PosZ = read.PosZ;
                known.Heading = read.Heading;
                if (changed || zoneChanged)
                    WriteCombatant(LogMessageType.AddCombatant, now, known);
            }

            // ids holds every id accepted this pass; the keys are copied with ToList before any
            // removal, so the dictionary is not changed while it is being enumerated.
            foreach (uint id in _combatantManager.Combatants.Keys.Where(id => !ids.Contains(id)).ToList())
            {
                // TryRemove returns false if the entry is already gone, so no RemoveCombatant line
                // or event is produced for it.
                if (_combatantManager.Combatants.TryRemove(id, out Combatant gone))
                {
                    WriteCombatant(LogMessageType.RemoveCombatant, now, gone);
                    _dataSubscription.OnCombatantRemoved(gone);
                }
            }

            Party party = _readMemory.ReadParty();
            // SequenceEqual depends on order, so the same members in a new order count as a
            // change; with no party, ReadParty gives size 0 and an empty array, which matches the
            // initial state and writes nothing unless the zone changed.
            if (zoneChanged || party.PartySize != _partySize || !party.MemberIDs.SequenceEqual(_partyMembers))
            {
                _partySize = party.PartySize;
                _partyMembers = party.MemberIDs;
                Write(LogMessageType.PartyList, now, _logFormat.FormatPartyListMessage(party.PartySize, party.MemberIDs));
                // The read-only view wraps the same array that is now kept in _partyMembers.
                _dataSubscription.OnPartyListChanged(Array.AsReadOnly(party.MemberIDs), party.PartySize);
            }
        }

        /// <summary>
        /// A combatant of no world (an NPC) gets an empty world name.
        /// </summary>
        private void WriteCombatant(LogMessageType messageType, DateTime now, Combatant c)
        {
            // The world name is looked up only for a nonzero WorldID; 0 passes null.
            Write(messageType, now, _logFormat.FormatCombatantMessage(c.ID, c.Name, c.Job, c.Level, c.OwnerID, c.WorldID, c.WorldID == 0 ? null : _worldList.GetWorldNameById(c.WorldID), c.BNpcNameID, c.BNpcID, c.CurrentHP, c.MaxHP, c.CurrentMP, c.MaxMP));
        }

        private void Write(LogMessageType messageType, DateTime now, string line)
        {
            // The log output goes first, then DataEvent, which numbers the line.
            _logOutput.WriteLine(messageType, now, line);
            _dataEvent.OnParsedLogLine(messageType, line);
        }
    }
}
