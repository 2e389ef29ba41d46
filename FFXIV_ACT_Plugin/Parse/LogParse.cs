/*
 * Turns each pipe-delimited log line into the text ACT displays and feeds its content to the
 * combatant, skill and buff histories. BeforeLogLineRead is the entry point. It reads the line's
 * timestamp, prunes the histories at most once per second of log time, and hands the split fields
 * to ParseData. ParseData dispatches on the numeric message type to the buff, chat, flying-text
 * and data parsers, and it rewrites the line through a ref parameter. Two flags copied from
 * ParseSettingsChanged decide which types are handled, and they stay false until that event fires.
 * OnClear and zone changes reset the shared history state, and Dispose detaches the settings
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using FFXIV_ACT_Plugin.Common;
using System.Globalization;
using FFXIV_ACT_Plugin.Config;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Abilities;
using FFXIV_ACT_Plugin.Logfile;

namespace FFXIV_ACT_Plugin.Parse
{
    public class LogParse : IDisposable
    {
        /// <summary>
        /// Gates message types in opposite directions: NetworkDoT, NetworkAOEAbility and
        /// ObjectTargetable are handled only when it is true, while the large group routed to
        /// LogParseData is skipped when it is true.
        /// </summary>
        private bool _disableNetworkScan;
        /// <summary>
        /// When true, the log-level message types are also forwarded to the settings manager's
        /// exception list, except lines naming the network components filtered in ParseData.
        /// </summary>
        private bool _showDebug;

        private readonly ISettingsManager _settingsManager;
        private readonly IDoTSimulator _dotSimulator;
        private readonly LogParseFlyingText _logParseFlyingText;
        private readonly LogParseChatBufferLine _logParseChatBufferLine;
        private readonly LogParseData _logParseData;
        private readonly LogParseBuff _logParseBuff;

        private readonly IBuffHistory _buffHistory;
        private readonly ISkillHistory _skillHistory;
        private readonly ICombatantHistory _combatantHistory;
        private readonly IACTEvent _actEvent;
        private readonly IResourceData _resourceData;
        
        /// <summary>
        /// All collaborators are injected, and the constructor subscribes to settings changes, so
        /// both flags keep their default false until the first ParseSettingsChanged event; the
        /// subscription is held until Dispose.
        /// </summary>
        public LogParse
        (
            ISettingsManager settingsManager,
            IACTEvent actEvent,
            IResourceData resourceData,
            ICombatantHistory combatantHistory,
            ISkillHistory skillHistory,
            IBuffHistory buffHistory,
            LogParseBuff logParseBuff,
            LogParseData logParseData, 
            LogParseChatBufferLine logParseChatBufferLine, 
            LogParseFlyingText logParseFlyingText, 
            IDoTSimulator dotSimulator
        )
        {
            _settingsManager = settingsManager;
            _actEvent = actEvent;
            _resourceData = resourceData;

            _combatantHistory = combatantHistory;
            _skillHistory = skillHistory;
            _buffHistory = buffHistory;

            _logParseBuff = logParseBuff;
            _logParseData = logParseData;
            _logParseChatBufferLine = logParseChatBufferLine;
            _logParseFlyingText = logParseFlyingText;
            _dotSimulator = dotSimulator;

            _settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
        }

        void OnParseSettingsChanged(object sender, ParseSettings settings)
        {
            _disableNetworkScan = settings.DisableNetworkScan;
            _showDebug = settings.ShowDebug;
        }

        /// <summary>
        /// Handler for clearing data. It passes true to ResetPotencyData where a zone change passes
        /// false, and unlike a zone change it also removes all tracked buffs.
        /// </summary>
        public void OnClear(object sender, EventArgs args)
        {
            _combatantHistory.ResetPotencyData(true);
            _buffHistory.EchoBuffPercent = 0;
            _skillHistory.RemoveAllSkillEntries();
            _buffHistory.RemoveAllBuffs();
        }

        public void BeforeLogLineRead(bool isImport, LogLineEventArgs logInfo)
        {
            try
            {
                // Returns DateTime.MinValue when the line has no readable timestamp; the
                // difference from LastFlushEvent is then negative, so that line triggers no
                // pruning.
                DateTime timeStamp = ParseLogDateTime(logInfo.logLine);

                // Prunes at most once per 1000 ms of log time, not wall time. Example: with the
                // last flush at 10:00:00.000, a line at 10:00:00.999 gives 999 and skips, while
                // one at 10:00:01.000 gives 1000, prunes and moves the mark.
                if (timeStamp.Subtract(_skillHistory.LastFlushEvent).TotalMilliseconds >= 1000)
                {
                    _skillHistory.LastFlushEvent = timeStamp;
                    _skillHistory.RemoveSkillEntriesByDuration(timeStamp, 3);
                    _skillHistory.RemoveHealEntriesByDuration(timeStamp, 5);
                    _buffHistory.RemoveExpiredBuffEntries(timeStamp, 2);
                    _buffHistory.PurgeBuffEntries(timeStamp);
                }

                string[] data = logInfo.logLine.Split('|');
                // ParseData replaces logInfo.logLine through the ref parameter with the display
                // text; when it rejects the line before writing anything, the raw text is kept.
                ParseData(data, isImport, ref logInfo.logLine);

                // Any pipe left after the first character becomes a colon. Such a pipe comes
                // either from a raw line ParseData left untouched or from the chat separator it
                // appends. A pipe at index 0 alone does not trigger the replacement.
                if (logInfo.logLine.IndexOf('|') > 0)
                {
                    logInfo.logLine = logInfo.logLine.Replace('|', ':');
                }
            }
            catch (ThreadAbortException) {}
            catch (Exception e)
            {
                // Any other failure, such as a malformed time field or a missing field index in
                // ParseData, is traced with the line as it stands, which may already be partly
                // rewritten.
                Trace.WriteLine("ERROR: " + logInfo.logLine + ", " + e.Message + ", StackTrace=" + e.StackTrace, "FFXIV_ACT_Plugin");
            }
        }

        /// <summary>
        /// Reads ACT's current zone name before anything changes, then records the numeric ID on
        /// the import or live side. The resets run only when the proper-cased name differs, so a
        /// new ID that resolves to the same name only updates the stored ID.
        /// </summary>
        private string ChangeZone(uint ZoneID, bool bImport)
        {
            string LastZone = ACTWrapper.CurrentZone;

            string ZoneName = _resourceData.GetZoneNameById(ZoneID);
            ZoneName = StringHelper.ToProperCase(ZoneName);

            if (bImport)
                _combatantHistory.ImportZoneID = ZoneID;
            else
                _combatantHistory.CurrentZoneID = ZoneID;

            if (LastZone != ZoneName)
            {
                _combatantHistory.ResetPotencyData(false);
                _buffHistory.EchoBuffPercent = 0;
                _skillHistory.RemoveAllSkillEntries();

                // Any running encounter is ended before ACT is switched to the new zone name.
                if (ACTWrapper.InCombat)
                {
                    ACTWrapper.EndCombat(false);
                }
                ACTWrapper.ChangeZone(ZoneName);
            }

            return ZoneName;
        }

        /// <summary>
        /// Reads a time only from lines whose type code is two characters, as in
        /// "01|&lt;time&gt;|...", by parsing the text between the pipe at index 2 and the next
        /// pipe. A three-character type code, a missing second pipe or an unparseable time all give
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ParseLogDateTime(string message)
        {
            DateTime logDate = DateTime.MinValue;
            if (message == null || message.Length < 5)
            {
                return logDate;
            }
            // The length check above guarantees that indexes 2 and 3 exist.
            if (message[2] == '|' && message.IndexOf('|', 3) > 0)
            {
                if (!DateTime.TryParse(message.Substring(3, message.IndexOf('|', 3) - 3), out logDate))
                {
                    return DateTime.MinValue;
                }
            }
            else if (message[3] == '|' && message.IndexOf('|', 4) > 0)
            {
                return DateTime.MinValue;
            }
            return logDate;
        }
        
        /// <summary>
        /// Builds the display line in LogLineOut as "[HH:mm:ss.fff] ", then the message type as two
        /// hex digits and a colon, then type-specific text. Cases that reject a line return with
        /// only that prefix written.
        /// </summary>
        private void ParseData(string[] data, bool isImport, ref string LogLineOut)
        {
            if (data == null || data.Length < 2)
            {
                Trace.WriteLine("ERROR: " + (data == null ? "" : string.Join("|", data)), "FFXIV_ACT_Plugin");
                return;
            }
            // The first field must be a decimal integer that names a LogMessageType member;
            // otherwise nothing is written and the caller keeps the raw line.
            if (!int.TryParse(data[0], out int type) || !Enum.IsDefined(typeof(LogMessageType), type))
            {
                Trace.WriteLine("ERROR: Invalid Line type " + (data == null ? "" : string.Join("|", data)), "FFXIV_ACT_Plugin");
                return;
            }
            LogMessageType messageType = (LogMessageType)type;
            // Remove LogLineHash if it's at the end...
            if ((data[data.Length - 1] ?? "").Length == 32)
            {
                data = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(data, data.Length - 1));
            }
            // Logline keeps all remaining fields joined with colons. DateTime.Parse throws on a
            // malformed time field, and the caller's catch handles it.
            LogEntry logEntry = new LogEntry
            {
                Logline = string.Join(":", data),
                Timestamp = DateTime.Parse(data[1]),
                TimeInterval = ACTWrapper.GlobalTimeSorter,
                IsImport = isImport
            };

            if(isImport)
            {
                logEntry.ZoneID = _combatantHistory.ImportZoneID;
            }
            else
            {
                logEntry.ZoneID = _combatantHistory.CurrentZoneID;
            }

            // The prefix is always 15 characters, for example "[09:05:03.042] "; ACT's
            // TimeStampLen is written only when it differs.
            LogLineOut = "[" + logEntry.Timestamp.ToString("HH:mm:ss.fff") + "] ";
            if(ACTWrapper.TimeStampLen != LogLineOut.Length)
            {
                ACTWrapper.TimeStampLen = LogLineOut.Length;
            }
            // Example: type 21 gives "15:".
            LogLineOut += ((int)messageType).ToString("X2") + ":";
            
            switch (messageType)
            {
                case LogMessageType.Chat:
                    // The chat parser sets logEntry.Key, which is shown as lowercase hex padded to
                    // four digits; for example, Key 57 gives "0039:".
                    _logParseChatBufferLine.Process(messageType, logEntry, data);
                    LogLineOut += Convert.ToString(logEntry.Key, 16).PadLeft(4, '0') + ":";
                    if (!string.IsNullOrWhiteSpace(data[3]))
                    {
                        // This pipe survives ParseData and is turned into a colon by
                        // BeforeLogLineRead.
                        LogLineOut += data[3] + "|";
                    }
                    LogLineOut += logEntry.Logline;
                    return;
                case LogMessageType.ChangeZone:
                    if (data.Length < 3)
                    {
                        Trace.WriteLine("Invalid log line: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                        return;
                    }
                    // The zone ID arrives as hex, so "84" becomes 132; Convert throws on non-hex
                    // text.
                    uint ZoneID = Convert.ToUInt32(data[2], 16);
                    string ZoneName = ChangeZone(ZoneID, logEntry.IsImport);
                    LogLineOut += "Changed Zone to " + StringHelper.ToProperCase(ZoneName) + ".";
                    return;
                case LogMessageType.ChangePrimaryPlayer:
                    if (data.Length < 4)
                    {
                        Trace.WriteLine("Invalid log line: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                        return;
                    }
                    // The object ID is hex; the name is stored lower-cased but shown proper-cased.
                    _combatantHistory.SetCurrentPlayer(isImport, Convert.ToUInt32(data[2], 16), data[3].ToLower());
                    LogLineOut += "Changed primary player to " + StringHelper.ToProperCase(data[3]) + ".";
                    return;
                case LogMessageType.AddCombatant:
                    if (data.Length < 7)
                    {
                        Trace.WriteLine("Invalid log line: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                        return;
                    }
                    uint ObjectID = Convert.ToUInt32(data[2], 16);
                    byte JobByte = Convert.ToByte(data[4], 16);
                    // A job byte of 0 shows "N/A"; any other value shows its Combatant.JobEnum
                    // name, or the number itself if no member matches.
                    string JobName = (JobByte > 0 ? ((Combatant.JobEnum)JobByte).ToString() : "N/A");
                    // Two field layouts are read. With exactly 16 fields, max HP and MP are hex in
                    // fields 6 and 7 and an optional hex value sits in field 8. With any other
                    // length, HP and MP are decimal in fields 12 and 14, the optional hex value
                    // comes from field 6, and field 8 is passed as the final string.
                    if (data.Length == 16)
                    {
                        _combatantHistory.AddCombatant(ObjectID, data[3], Convert.ToByte(data[4], 16), Convert.ToByte(data[5], 16), Convert.ToUInt32(data[6], 16), Convert.ToUInt32(data[7], 16), (uint)(data.Length > 8 && !string.IsNullOrWhiteSpace(data[8]) ? Convert.ToUInt32(data[8], 16) : 0), "");
                        LogLineOut += "Added new combatant " + StringHelper.ToProperCase(data[3]) + (data.Length > 10 && !string.IsNullOrWhiteSpace(data[10]) ? " (" + data[10] + ")" : "") + ".  Job: " + JobName + " Level: " + Convert.ToByte(data[5], 16).ToString(CultureInfo.InvariantCulture) + " Max HP: " + Convert.ToUInt32(data[6], 16).ToString(CultureInfo.InvariantCulture) + " Max MP: " + Convert.ToUInt32(data[7], 16).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        _combatantHistory.AddCombatant(ObjectID, data[3], Convert.ToByte(data[4], 16), Convert.ToByte(data[5], 16), Convert.ToUInt32(data[12]), Convert.ToUInt32(data[14]), (uint)(!string.IsNullOrWhiteSpace(data[6]) ? Convert.ToUInt32(data[6], 16) : 0), data[8]);
                        LogLineOut += ObjectID.ToString("X8") + ":Added new combatant " + StringHelper.ToProperCase(data[3]);
                        if (!string.IsNullOrWhiteSpace(data[8]))
                        {
                            LogLineOut += "(" + data[8] + ")";
                        }
                        LogLineOut += ".  Job: " + JobName + " Level: " + Convert.ToByte(data[5], 16).ToString(CultureInfo.InvariantCulture) + " Max HP: " + Convert.ToUInt32(data[12]).ToString(CultureInfo.InvariantCulture) + " Max MP: " + Convert.ToUInt32(data[14]).ToString(CultureInfo.InvariantCulture);
                        if (data.Length > 17)
                        {
                            LogLineOut += " Pos: (" + data[17] + "," + data[18] + "," + data[19] + ")";
                        }
                        // Field 9 is padded right and field 10 padded left, each to seven digits,
                        // then they are joined. Example: "12" and "345" give " (12000000000345)".
                        if (!string.IsNullOrWhiteSpace(data[9]) && !string.IsNullOrWhiteSpace(data[10]) && data[9] != "0" && data[10] != "0")
                        {
                            LogLineOut += " (" + data[9].PadRight(7, '0') + data[10].PadLeft(7, '0') + ")";
                        }
                    }
                    LogLineOut += ".";
                    return;
                case LogMessageType.RemoveCombatant:
                    ObjectID = Convert.ToUInt32(data[2], 16);
                    _combatantHistory.RemoveCombatant(ObjectID);
                    // Here max HP is read as decimal from field 12.
                    LogLineOut += ObjectID.ToString("X8") + ":Removing combatant " + StringHelper.ToProperCase(data[3]) + ".  Max HP: " + Convert.ToUInt32(data[12]).ToString(CultureInfo.InvariantCulture) + ".";
                    if (data.Length > 17)
                    {
                        LogLineOut += " Pos: (" + data[17] + "," + data[18] + "," + data[19] + ")";
                    }
                    LogLineOut += ".";
                    return;
                case LogMessageType.BuffApply:
                    if (data.Length < 7)
                    {
                        Trace.WriteLine("Invalid log line: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                        return;
                    }
                    // LogParseBuff fills target, skill name and actor on the entry through ref,
                    // and the message below reads them, so this call must come first.
                    _logParseBuff.Process(messageType, ref logEntry, data);
                    LogLineOut += StringHelper.ToProperCase(logEntry.target) + " gains the effect of " + StringHelper.ToProperCase(logEntry.skillname) + " from " + StringHelper.ToProperCase(logEntry.actor) + ".";
                    return;
                case LogMessageType.BuffRemove:
                    if (data.Length < 7)
                    {
                        Trace.WriteLine("Invalid log line: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                        return;
                    }
                    _logParseBuff.Process(messageType, ref logEntry, data);
                    LogLineOut += StringHelper.ToProperCase(logEntry.target) + " loses the effect of " + StringHelper.ToProperCase(logEntry.skillname) + " from " + StringHelper.ToProperCase(logEntry.actor) + ".";
                    return;
                case LogMessageType.NetworkDoT:
                    // Returns with only the prefix unless network scanning is disabled.
                    if (!_disableNetworkScan)
                    {
                        return;
                    }
                    if (data.Length < 9)
                    {
                        Trace.WriteLine("Invalid log line: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                        return;
                    }
                    // The flying-text parser sets swingtype, which picks the wording below. Field
                    // 5 is the target ID in hex: it is looked up for a name and shown raw if
                    // unknown. Field 7 is the decimal amount.
                    _logParseFlyingText.Process(messageType, logEntry, data);
                    Combatant tickTarget = _combatantHistory.GetCombatant(Convert.ToUInt32(data[5], 16));
                    if (logEntry.swingtype == SwingTypeEnum.HoT)
                    {
                        LogLineOut += "HoT Tick on " + (tickTarget == null ? data[5] : StringHelper.ToProperCase(tickTarget.name)) + " for " + Convert.ToInt32(data[7]).ToString(CultureInfo.InvariantCulture) + " damage.";
                    }
                    else if (logEntry.swingtype == SwingTypeEnum.DoT)
                    {
                        LogLineOut += "DoT tick on " + (tickTarget == null ? data[5] : StringHelper.ToProperCase(tickTarget.name)) + " for " + Convert.ToInt32(data[7]).ToString(CultureInfo.InvariantCulture) + " damage.";
                    }
                    else
                    {
                        LogLineOut += "Unknown tick on " + (tickTarget == null ? data[5] : StringHelper.ToProperCase(tickTarget.name)) + " for " + Convert.ToInt32(data[7]).ToString(CultureInfo.InvariantCulture) + " damage.";
                    }
                    return;
                case LogMessageType.NetworkAOEAbility:
                {
                    if (!_disableNetworkScan || data == null || data.Length < 5)
                    {
                        return;
                    }
                    // Fields 3, 4 and 2 hold the caster, target and ability IDs in hex. Each name
                    // falls back to the raw field, and an unnamed ability shows as "skill_" plus
                    // its ID.
                    Combatant caster = _combatantHistory.GetCombatant(Convert.ToUInt32(data[3], 16));
                    Combatant castTarget = _combatantHistory.GetCombatant(Convert.ToUInt32(data[4], 16));
                    string abilityName = _resourceData.GetSkillNameByID(Convert.ToUInt32(data[2], 16)) ?? "";
                    LogLineOut += ((caster == null || string.IsNullOrEmpty(caster.name)) ? data[3] : StringHelper.ToProperCase(caster.name)) +
                    " starts using " +
                    (string.IsNullOrEmpty(abilityName) ? "skill_" + data[2] : StringHelper.ToProperCase(abilityName)) +
                    " on " +
                    ((castTarget != null && !string.IsNullOrEmpty(castTarget.name)) ? StringHelper.ToProperCase(castTarget.name) ?? "" : data[4]) +
                    ".";
                    return;
                }
                case LogMessageType.Network6D:
                {
                    List<uint> partyIds = new List<uint>();
                    // Field 2 is the member count in decimal, and IDs from field 3 on are hex.
                    // Blank fields are skipped, and zero and 0xE0000000 are dropped, so the count
                    // passed on can exceed the list's length.
                    int numPartyMembers = Convert.ToInt32(data[2], CultureInfo.InvariantCulture);
                    for (int i = 3; i < data.Length; i++)
                    {
                        if (string.IsNullOrEmpty(data[i]))
                        {
                            continue;
                        }
                        uint partyId = Convert.ToUInt32(data[i], 16);
                        if (partyId > 0 && partyId != 0xE0000000)
                        {
                            partyIds.Add(partyId);
                        }
                    }
                    _combatantHistory.SetCurrentPartyList(numPartyMembers, partyIds);
                    // The display text is the raw fields from the count onward, joined with
                    // colons.
                    LogLineOut += string.Join(":", data, 2, data.Length - 2);
                    return;
                }
                case LogMessageType.Debug:
                    LogLineOut += string.Join(":", data, 2, data.Length - 2);
                    return;
                case LogMessageType.Equipment:
                    // Fewer than 17 fields leaves nothing beyond the prefix.
                    if (data == null || data.Length < 17)
                    {
                        return;
                    }
                    LogLineOut += "Player Stats: " + string.Join(":", data, 2, data.Length - 2);
                    return;
                case LogMessageType.IncompleteLog:
                    // The line is traced as well as flagged in the displayed text.
                    Trace.WriteLine("MEMORY ERROR: " + string.Join("|", data), "FFXIV_ACT_Plugin");
                    LogLineOut += "Error while reading data.  Please refer to bad logs and errors tab.";
                    return;
                case LogMessageType.Settings:
                    LogLineOut += "Timer debugging information: [" + data[2] + "], [" + (data.Length > 3 ? data[3] :"") + "]";
                    return;
                case LogMessageType.Active:
                {
                    if (data.Length <= 2)
                    {
                        return;
                    }
                    string logline = data[2];
                    LogLineOut += logline;
                    return;
                }
                case LogMessageType.LogLevel:
                case LogMessageType.Log:
                case LogMessageType.LogDebug:
                case LogMessageType.ConfigInformation:
                    string message = String.Join(":", data, 2, data.Length - 2);
                    LogLineOut += message;
                    // The filter tests the whole display line, prefix included, and runs only when
                    // debug display is on; messages mentioning those network component names are
                    // never forwarded.
                    if (_showDebug && !LogLineOut.Contains("ProcessTCPInfo") && !LogLineOut.Contains("TCPNetworkMonitor") && !LogLineOut.Contains("TCPDecoder") && !LogLineOut.Contains("RawSocket"))
                    {
                        _settingsManager.AddExceptionMessage(message);
                    }
                    return;
                case LogMessageType.EventStatus:
                case LogMessageType.EntityCast:
                case LogMessageType.MapEffect:
                case LogMessageType.LimitBreakGauge:
                case LogMessageType.Mobs:
                case LogMessageType.NPCHead:
                case LogMessageType.UnknownEffect2:
                case LogMessageType.SpecialEffects:
                case LogMessageType.EventPlay:
                case LogMessageType.InCombat:
                case LogMessageType.NPCTether:
                case LogMessageType.UnknownEffect3:
                case LogMessageType.NPCYell:
                case LogMessageType.NetworkTether:
                case LogMessageType.StatusEffectList:
                case LogMessageType.NetworkSpell:
                case LogMessageType.Animation:
                case LogMessageType.SystemMessage:
                    // These types are dropped when network scanning is disabled.
                    if (_disableNetworkScan)
                    {
                        return;
                    }
                    // Logline is cut to the fields after the time before LogParseData sees it. The
                    // Logline left after processing, possibly changed by it, is what gets
                    // displayed.
                    logEntry.Logline = string.Join(":", data, 2, data.Length - 2);
                    _logParseData.Process(messageType, logEntry, data);
                    LogLineOut += logEntry.Logline;
                    return;
                case LogMessageType.LimitBreakSkill:
                    LogLineOut += "Limit Break: " + data[2];
                    return;
                case LogMessageType.ObjectTargetable:
                {
                    // Handled only when network scanning is disabled, the reverse of the group
                    // above.
                    if (!_disableNetworkScan)
                    {
                        return;
                    }
                    logEntry.Logline = string.Join(":", data, 2, data.Length - 2);
                    _logParseData.Process(messageType, logEntry, data);
                    LogLineOut += logEntry.Logline;
                    return;
                }
                case LogMessageType.Directors:
                case LogMessageType.ObjectNameplate:
                case LogMessageType.Network6:
                case LogMessageType.NetworkSystem:
                case LogMessageType.Conditions:
                case LogMessageType.Battle:
                case LogMessageType.Map:
                    // These types, and any type without a case, leave only the prefix on the line.
                    break;
            }
        }
        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// disposedValue makes repeat calls do nothing, and the settings handler is detached only
        /// on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if(_settingsManager != null)
                    {
                        _settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                    }
                }

                disposedValue = true;
            }
        }
        
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion

    }
}
