/*
 * Turns raw chat-log lines into parsed combat entries when the packet-based scan is turned off.
 * Process reads the hex type code and text from the split line, cleans the text and then either
 * runs a command, stores an echo-buff percentage, or sends the line by the low byte of its code to
 * a handler for damage, absorbs, defeats, misses or cast cancels. Each handler matches one or more
 * LogRegex patterns, fills the entry through ParseRegexMatch and resolves names to combatants
 * through the combatant history. Most handlers then pass the entry to the ACT event sink, and some
 * also record it in the skill history. Damage lines with no named source are credited to a stun or
 * proc that is picked by how close its predicted damage comes to the logged amount.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using System.Globalization;
using System.Collections.Generic;

using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse
{
    /// <summary>
    /// Needs a ParseSettingsChanged event to have been raised before Process runs, because Process
    /// reads the settings without a null check.
    /// </summary>
    public class LogParseChatBufferLine
    {
        /// <summary>
        /// Set only by ChangeSettings and not by the constructor; Process reads its
        /// DisableNetworkScan flag.
        /// </summary>
        private ParseSettings _settings;
        private readonly IACTEvent _actEvent;
        private readonly ICombatantHistory _combatantHistory;
        private readonly IBuffHistory _buffHistory;
        private readonly ISkillHistory _skillHistory;
        private readonly IResourceData _resourceData;

        /// <summary>
        /// Subscribes to settings changes and keeps the histories, the event sink and the resource
        /// data that every handler below uses.
        /// </summary>
        public LogParseChatBufferLine(ISettingsManager settingsManager, ICombatantHistory combatantHistory, IBuffHistory buffHistory, ISkillHistory skillHistory, IACTEvent actEvent, IResourceData resourceData)
        {
            settingsManager.ParseSettingsChanged += ChangeSettings;
            this._combatantHistory = combatantHistory;
            this._buffHistory = buffHistory;
            this._skillHistory = skillHistory;
            this._actEvent = actEvent;
            this._resourceData = resourceData;
        }

        private void ChangeSettings(object sender, ParseSettings config)
        {
            this._settings = config;
        }

        /// <summary>
        /// Expects data[2] to hold the type code in hexadecimal and data[4] the raw message text;
        /// other fields of the split line are not read.
        /// </summary>
        public void Process(LogMessageType lineType, LogEntry entry, string[] data)
        {
            // Parsed in base 16, so "0029" gives 41 and "10A9" gives 4265.
            entry.Key = Convert.ToInt32(data[2], 16);
            entry.Logline = CleanText(data[4]);
            // Stamps the entry with the global sorter so that later tie-breaks, such as picking
            // the newest candidate by TimeInterval, have an order to work with.
            entry.TimeInterval = ACTWrapper.GlobalTimeSorter;

            // Code 56 lines are lowercased, trimmed and handed to ActCommands, and then parse no
            // further.
            if (entry.Key == 56)
            {
                ACTWrapper.ActCommands(entry.Logline.ToLower().Trim());
                return;
            }
            else if (entry.Key == 57)
            {
                // Tries the first echo pattern and falls back to the second; for an amount of "25"
                // the stored percent becomes 0.25.
                var m = LogRegex.pattern_echobuff.Match(entry.Logline);
                if (!m.Success)
                    m = LogRegex.pattern_echobuff2.Match(entry.Logline);
                // Returns only when an amount group matched; otherwise the line goes on to the
                // settings check and the low-byte dispatch below.
                if (m.Success && m.Groups["amount"].Success)
                {
                    decimal percent;
                    // A zero, negative or unparsable amount keeps the earlier EchoBuffPercent but
                    // still ends processing of the line.
                    if (decimal.TryParse(m.Groups["amount"].Value, out percent) && percent > 0)
                        this._buffHistory.EchoBuffPercent = percent / 100m;
                    return;
                }
            }

            // Combat lines are taken from chat only when the network scan is disabled; otherwise
            // they are dropped here.
            if (!this._settings.DisableNetworkScan)
                return;

            // Only the low byte picks the handler, and each pair differs by 0x80, so 0x29, 0xA9
            // and 0x10A9 all reach ProcessDamageLine.
            if ((entry.Key & 0xff) == 0x29 || (entry.Key & 0xff) == 0xA9)
            {
                ProcessDamageLine(entry);
            }
            else if ((entry.Key & 0xff) == 0x2D || (entry.Key & 0xff) == 0xAD)
            {
                ProcessAbsorbLine(entry);
            }
            else if ((entry.Key & 0xff) == 0xBA || (entry.Key & 0xff) == 0x3A)
            {
                ProcessDefeatLine(entry);
            }
            else if ((entry.Key & 0xff) == 0xAA || (entry.Key & 0xff) == 0x2A)
            {
                ProcessMissLine(entry);
            }
            else if ((entry.Key & 0xff) == 0x2B || (entry.Key & 0xff) == 0xAB)
            {
                ProcessCastCancelLine(entry);
            }
        }

        /// <summary>
        /// Handles two shapes: auto-attacks with named actor and target, and damage with no named
        /// source that must be credited to a stun or proc. A line that matches neither, or a
        /// sourceless line with no good candidate, produces no event.
        /// </summary>
        private void ProcessDamageLine(LogEntry entry)
        {
            Match m;
            // The fallback pattern is tried only when the first fails and it is not null, so m is
            // never null after this line.
            if (!(m = LogRegex.pattern_29_1.Match(entry.Logline)).Success && LogRegex.pattern_29_1f != null)
                m = LogRegex.pattern_29_1f.Match(entry.Logline);
            if (m != null && m.Success)
            {
                ParseRegexMatch(m, entry);
                entry.skillname = _resourceData.AutoAttackSkillName;
                entry.swingtype = SwingTypeEnum.Autoattack;
                {
                    // The localized "You" is replaced by the current player's name, and is kept if
                    // that name is empty, so the combatant lookup has a concrete name.
                    var targetname = entry.target;
                    if (targetname == this._resourceData.NameResource.You)
                    {
                        targetname = this._combatantHistory.GetCurrentPlayerName(entry.IsImport);
                        if (string.IsNullOrEmpty(targetname))
                            targetname = this._resourceData.NameResource.You;
                    }
                    // When no full combatant is known, only the resolved name string is stored,
                    // and TargetID and Target stay as they were.
                    var combatant = this._combatantHistory.GetFullCombatant(targetname);
                    if (combatant != null)
                    {
                        entry.TargetID = combatant.id;
                        entry.Target = combatant;
                    }
                    else
                    {
                        entry.target = targetname;
                    }
                }
                {
                    var actorname = entry.actor;
                    if (actorname == this._resourceData.NameResource.You)
                    {
                        actorname = this._combatantHistory.GetCurrentPlayerName(entry.IsImport);
                        if (string.IsNullOrEmpty(actorname))
                            actorname = this._resourceData.NameResource.You;
                    }
                    var combatant = this._combatantHistory.GetFullCombatant(actorname);
                    if (combatant != null)
                    {
                        entry.ActorID = combatant.id;
                        entry.Actor = combatant;
                    }
                    else
                    {
                        entry.actor = actorname;
                    }
                }
                // Potency is recalculated before the entry goes to the event sink and the skill
                // history, so both receive the recalculated entry.
                this._combatantHistory.RecalculateCombatantPotency(entry);
                this._actEvent.ProcessLogEntry(entry);
                this._skillHistory.AddSkillEntry(entry);

            }
            else if ((m = LogRegex.pattern_29_2.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                // A zero amount ends here and raises no event.
                if (entry.amount == 0)
                {
                    return;
                }
                entry.Target = _combatantHistory.GetFullCombatant(entry.target);
                // Every candidate starts with a score of 1.0, which fails the below-0.12 test at
                // the end unless the scoring loop lowers it.
                IList<LogEntryScore> candidates = new List<LogEntryScore>();
                // At most one stun candidate; it has no related entry, so the scoring loop treats
                // it as a skill and not as a buff.
                var stun = this._skillHistory.GetCandidateStunSkill(entry.Timestamp, entry.target);
                if (stun != null)
                {
                    candidates.Add(new LogEntryScore() { Score = 1.0m, entry = stun, relatedEntry = null });
                }
                // For procs gained by being hit while standing still, the related auto-attack is
                // one that struck the proc holder, the buff's target, and was aimed at this line's
                // target.
                foreach (var damageproc in this._buffHistory.GetActiveProcBuffs(entry.Timestamp, FFXIV_ACT_Plugin.Resource.Abilities.ProcType.Any, FFXIV_ACT_Plugin.Resource.Abilities.TriggerType.GainByAttackedWhileStandingStill))
                {
                    var aa = this._skillHistory.GetProcAutoattack(entry.Timestamp, entry.target, damageproc.target);
                    if (aa != null)
                    {
                        candidates.Add(new LogEntryScore() { Score = 1.0m, entry = damageproc, relatedEntry = aa });
                    }
                }

                // For procs gained by attacking with an ability, the related auto-attack is one
                // from the buff's actor against this line's target.
                foreach (var damageproc in this._buffHistory.GetActiveProcBuffs(entry.Timestamp, FFXIV_ACT_Plugin.Resource.Abilities.ProcType.Any, FFXIV_ACT_Plugin.Resource.Abilities.TriggerType.GainByAttackingWithAbility))
                {
                    var aa = this._skillHistory.GetProcAutoattack(entry.Timestamp, damageproc.actor, entry.target);
                    if (aa != null)
                    {
                        candidates.Add(new LogEntryScore() { Score = 1.0m, entry = damageproc, relatedEntry = aa });
                    }
                }
                // Each score is the relative error between predicted and logged damage, and lower
                // means a better fit. Critical hits are divided by 1.5 before comparing:
                // prediction 1.2 × base 100 = 120 against a critical 150 (100 after the division)
                // gives |120−100|/100 = 0.2 and is rejected.
                foreach (var candidate in candidates)
                {
                    string comment;
                    decimal scale = -1m;
                    var procActor = candidate.entry.Actor;
                    var roughbase = procActor != null ? procActor.GetBasePotency(false) : 0m;
                    // Only the stun candidate has no related entry, so the BuffEntry casts in the
                    // later branches apply only to proc candidates.
                    if (candidate.relatedEntry == null)
                    {
                        var estprio = this._combatantHistory.CalculatePotencyBuffEffect(candidate.entry.skill.damage.potency, candidate.entry.Actor, entry.Target, candidate.entry.skill.name, candidate.entry.skill, null, entry.Timestamp, 0, entry.swingtype, entry.ZoneID, out comment);
                        // If there is no actor, no base potency or no positive estimate, the score
                        // stays 1.0 and the stun cannot win.
                        if (estprio > 0m && procActor != null && roughbase > 0)
                            candidate.Score = Math.Abs((estprio * roughbase - entry.amount / (entry.IsCritical ? 1.5m : 1m)) / (entry.amount / (entry.IsCritical ? 1.5m : 1m)));
                    }
                    else if (((BuffEntry)candidate.entry).buff.proc.percent > 0 && entry.amount > 0)
                    {
                        // Percent procs compare base damage with the related auto-attack scaled by
                        // the percent: related base 1000 at 10% predicts 100, and a logged base of
                        // 105 scores |105−100|/105 ≈ 0.048.
                        candidate.Score = Math.Abs((this._combatantHistory.GetBaseAmountDamage(entry) - this._combatantHistory.GetBaseAmountDamage(candidate.relatedEntry) * ((BuffEntry)candidate.entry).buff.proc.percent / 100m) / this._combatantHistory.GetBaseAmountDamage(entry));
                    }
                    else if (((BuffEntry)candidate.entry).buff.proc.potency > 0 && entry.amount > 0)
                    {
                        // Potency procs are first estimated with a time offset of 0.
                        var estprio = this._combatantHistory.CalculatePotencyBuffEffect((decimal)((BuffEntry)candidate.entry).buff.proc.potency, procActor, entry.Target, candidate.entry.skill.name, candidate.entry.skill, null, entry.Timestamp, 0, entry.swingtype, entry.ZoneID, out comment);
                        if (estprio > 0m)
                        {
                            candidate.Score = Math.Abs((estprio * roughbase - entry.amount / (entry.IsCritical ? 1.5m : 1m)) / (entry.amount / (entry.IsCritical ? 1.5m : 1m)));
                            // A poor fit is estimated again with offset −1, and that offset is
                            // kept in TimeOffset so the chosen entry can carry it in
                            // BuffTimeOffset.
                            if (candidate.Score > 0.12m)
                            {
                                estprio = this._combatantHistory.CalculatePotencyBuffEffect((decimal)((BuffEntry)candidate.entry).buff.proc.potency, procActor, entry.Target, candidate.entry.skill.name, candidate.entry.skill, null, entry.Timestamp, -1, entry.swingtype, entry.ZoneID, out comment);
                                candidate.Score = Math.Abs((estprio * roughbase - entry.amount / (entry.IsCritical ? 1.5m : 1m)) / (entry.amount / (entry.IsCritical ? 1.5m : 1m)));
                                candidate.TimeOffset = -1;
                            }
                        }
                        else
                        {
                            // A −1 score is below the ≥0 filter, so a proc with no positive
                            // estimate can never be chosen.
                            candidate.Score = scale;
                        }
                    }
                }
                // Accepts any score from 0 up to but not including 0.12; when several pass, the
                // candidate with the latest TimeInterval wins, not the one with the lowest error.
                if (candidates.Any(x => x.Score >= 0 && x.Score < 0.12m))
                {
                    var best = candidates.Where(x => x.Score >= 0 && x.Score < 0.12m).OrderByDescending(x => x.entry.TimeInterval).FirstOrDefault();

                    entry.BuffTimeOffset = best.TimeOffset;
                    entry.skillname = best.entry.skillname;
                    if (best.relatedEntry != null)
                    {
                        // For a standing-still proc, the attacker of the related auto-attack
                        // becomes the target and the proc holder becomes the actor.
                        if (((BuffEntry)best.entry).buff.proc.triggertype == FFXIV_ACT_Plugin.Resource.Abilities.TriggerType.GainByAttackedWhileStandingStill)
                        {
                            entry.TargetID = best.relatedEntry.ActorID;
                            entry.Target = best.relatedEntry.Actor;
                            entry.target = best.relatedEntry.actor;

                            entry.ActorID = best.entry.TargetID;
                            entry.Actor = best.entry.Target;
                            entry.actor = best.entry.target;
                        }
                        else
                        {
                            // For an ability-triggered proc, the target found earlier is kept and
                            // the proc holder becomes the actor.
                            if (entry.Target != null)
                            {
                                entry.TargetID = entry.Target.id;
                            }
                            entry.ActorID = best.entry.TargetID;
                            entry.Actor = best.entry.Target;
                            entry.actor = best.entry.target;
                        }
                    }
                    else
                    {
                        // For a stun, the skill and the actor are copied from the stun entry
                        // itself.
                        best.entry.IsDmgApplied = true;
                        entry.skill = best.entry.skill;
                        entry.Actor = best.entry.Actor;
                        entry.ActorID = best.entry.ActorID;
                        entry.actor = best.entry.actor;
                        if (entry.Target != null)
                        {
                            entry.TargetID = entry.Target.id;
                        }
                    }
                    entry.IsDmgApplied = true;
                    this._actEvent.ProcessLogEntry(entry);
                    this._skillHistory.AddSkillEntry(entry);

                    // The related auto-attack, or the stun when there is none, is marked as used.
                    if (best.relatedEntry == null)
                        best.entry.IsDmgApplied = true;
                    else
                        best.relatedEntry.IsDmgApplied = true;

                    return;
                }

            }
        }

        /// <summary>
        /// Credits an absorb line to the holder of an active HP- or MP-absorb proc whose trigger is
        /// attacking with an ability, and raises no event when no such proc is found.
        /// </summary>
        private void ProcessAbsorbLine(LogEntry entry)
        {
            Match m;
            if ((m = LogRegex.pattern_2D_3.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                var targetname = entry.target;
                if (targetname == this._resourceData.NameResource.You)
                {
                    targetname = this._combatantHistory.GetCurrentPlayerName(entry.IsImport);
                    if (string.IsNullOrEmpty(targetname))
                        targetname = this._resourceData.NameResource.You;
                }

                // Candidate heal skills for the resolved target are walked newest first by
                // TimeInterval.
                foreach (var tmpae in this._skillHistory.GetCandidateHealSkills(entry.Timestamp, targetname).Select(x => new LogEntryScore() { relatedEntry = x }).ToList().OrderByDescending(x => x.relatedEntry.TimeInterval))
                {
                    var target = this._combatantHistory.GetFullCombatant(targetname);
                    // Procs are matched by the name from the line when the target has no full
                    // combatant, and by id when it has one. This list does not use the loop
                    // variable, so when any proc matches, the newest candidate heal is the one
                    // marked.
                    var buffs = this._buffHistory.GetActiveProcBuffs(entry.Timestamp, FFXIV_ACT_Plugin.Resource.Abilities.ProcType.HealthAbsorb, FFXIV_ACT_Plugin.Resource.Abilities.TriggerType.GainByAttackingWithAbility).Union(this._buffHistory.GetActiveProcBuffs(entry.Timestamp, FFXIV_ACT_Plugin.Resource.Abilities.ProcType.ManaAbsorb, FFXIV_ACT_Plugin.Resource.Abilities.TriggerType.GainByAttackingWithAbility)).Where(x => target == null && x.target == entry.target || target != null && x.TargetID == target.id).ToList();
                    if (buffs.Count > 0)
                    {
                        // Only the first matching proc decides the skill name and whether
                        // DamageType becomes "Absorb" for an MP absorb.
                        if (buffs[0].buff.proc.proctype == FFXIV_ACT_Plugin.Resource.Abilities.ProcType.ManaAbsorb)
                        {
                            entry.DamageType = "Absorb";
                        }
                        entry.swingtype = SwingTypeEnum.Healing;
                        entry.skillname = buffs[0].skillname;
                        // Actor and target are both set to the proc holder, so the absorb counts
                        // as the holder healing themself.
                        entry.ActorID = buffs[0].TargetID;
                        entry.Actor = buffs[0].Target;
                        entry.TargetID = entry.ActorID;
                        entry.Target = entry.Actor;

                        this._actEvent.ProcessLogEntry(entry);
                        tmpae.relatedEntry.IsHealApplied = true;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Records a defeat as a Buff-type "Killing" entry with ACT's death marker as its amount,
        /// tried against four patterns in order.
        /// </summary>
        private void ProcessDefeatLine(LogEntry entry)
        {
            Match m;
            if ((m = LogRegex.pattern_3A_1.Match(entry.Logline)).Success || (m = LogRegex.pattern_3A_2.Match(entry.Logline)).Success || (m = LogRegex.pattern_3A_3.Match(entry.Logline)).Success || (m = LogRegex.pattern_3A_4.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                entry.skillname = "Killing";
                entry.swingtype = SwingTypeEnum.Buff;
                entry.amount = (long)ACTWrapper.Dnum_Death;
                // A name with no full combatant still gets a Target object from GetCombatant, but
                // TargetID is left unset.
                Combatant target = this._combatantHistory.GetFullCombatant(entry.target);
                if (target != null)
                {
                    entry.TargetID = target.id;
                    entry.Target = target;
                }
                else
                {
                    entry.Target = _combatantHistory.GetCombatant(entry.target);
                }

                Combatant actor = _combatantHistory.GetFullCombatant(entry.actor);
                if (actor != null)
                {
                    entry.ActorID = actor.id;
                    entry.Actor = actor;
                }
                else
                {
                    entry.Actor = _combatantHistory.GetCombatant(entry.actor);
                }
                this._actEvent.ProcessLogEntry(entry);
            }
        }

        /// <summary>
        /// Lines matching any of the first group of patterns are consumed with no entry raised.
        /// Patterns that are null are skipped. Only pattern_2A_2 becomes an auto-attack miss with
        /// ACT's miss marker as its amount.
        /// </summary>
        private void ProcessMissLine(LogEntry entry)
        {
            Match m;
            if (
                (LogRegex.pattern_2A_3 != null && (m = LogRegex.pattern_2A_3.Match(entry.Logline)).Success) 
                || (m = LogRegex.pattern_2A_1.Match(entry.Logline)).Success 
                || (LogRegex.pattern_2A_5 != null && (m = LogRegex.pattern_2A_5.Match(entry.Logline)).Success) 
                || (LogRegex.pattern_2A_1f != null && (m = LogRegex.pattern_2A_1f.Match(entry.Logline)).Success) 
                || (LogRegex.pattern_2A_2f != null && (m = LogRegex.pattern_2A_2f.Match(entry.Logline)).Success)) { }
            else if ((m = LogRegex.pattern_2A_2.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                entry.skillname = this._resourceData.AutoAttackSkillName;
                entry.swingtype = SwingTypeEnum.Autoattack;
                entry.amount = (long)ACTWrapper.Dnum_Miss;
                Combatant target = this._combatantHistory.GetFullCombatant(entry.target);
                if (target != null)
                {
                    entry.TargetID = target.id;
                    entry.Target = target;
                }
                else
                {
                    entry.Target = _combatantHistory.GetCombatant(entry.target);
                }
                Combatant actor = _combatantHistory.GetFullCombatant(entry.actor);
                if (actor != null)
                {
                    entry.ActorID = actor.id;
                    entry.Actor = actor;
                }
                else
                {
                    entry.Actor = _combatantHistory.GetCombatant(entry.actor);
                }

                this._actEvent.ProcessLogEntry(entry);
            }
        }

        /// <summary>
        /// Handles three kinds of cast line: the first pattern records fast abilities in the skill
        /// history only, and two more mark an entry as cancelled or interrupted and raise it with
        /// ACT's no-damage marker.
        /// </summary>
        private void ProcessCastCancelLine(LogEntry entry)
        {
            Match m;
            if ((m = LogRegex.pattern_2B_1.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                // For this pattern, abilities that are not fast are ignored, and the return below
                // ends the line either way.
                if (entry.skill != null && entry.skill.isfastability)
                {
                    if (entry.actor == this._resourceData.NameResource.You)
                    {
                        entry.actor = this._combatantHistory.GetCurrentPlayerName(entry.IsImport);
                        if (string.IsNullOrEmpty(entry.actor))
                            entry.actor = this._resourceData.NameResource.You;
                    }

                    var actor = this._combatantHistory.GetFullCombatant(entry.actor);
                    if (actor != null)
                    {
                        entry.ActorID = actor.id;
                        entry.Actor = actor;
                    }
                    else
                    {
                        entry.Actor = _combatantHistory.GetCombatant(entry.actor);
                    }

                    this._skillHistory.AddSkillEntry(entry);
                }
                return;
            }
            else if ((m = LogRegex.pattern_2B_2.Match(entry.Logline)).Success || (m = LogRegex.pattern_2B_8.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                entry.amount = (long)ACTWrapper.Dnum_NoDamage;
                entry.IsCancelled = true;
            }
            else if ((m = LogRegex.pattern_2B_3.Match(entry.Logline)).Success)
            {
                ParseRegexMatch(m, entry);
                entry.amount = (long)ACTWrapper.Dnum_NoDamage;
                entry.IsInterrupted = true;
            }
            // m holds the last match attempted, so this is true only when one of the cancel or
            // interrupt patterns matched.
            if (m.Success)
            {
                // "your" is mapped to the localized "You" only, and is not resolved to the
                // player's name as in the other handlers.
                if (entry.actor == "your")
                {
                    entry.actor = this._resourceData.NameResource.You;
                }
                var actor = this._combatantHistory.GetFullCombatant(entry.actor);
                if (actor != null)
                {
                    entry.ActorID = actor.id;
                    entry.Actor = actor;
                }
                else
                {
                    entry.Actor = _combatantHistory.GetCombatant(entry.actor);
                }

                // The target mirrors the actor, so a cancelled or interrupted cast is recorded
                // against its own caster.
                entry.target = entry.actor;
                entry.Target = entry.Actor;
                entry.TargetID = entry.ActorID;
                // For skills with no damage, swing type follows the first defined effect in this
                // order: heal or absorb, then power heal, enmity, buffs and dispel; if none
                // applies, the type from ParseRegexMatch stays.
                if (entry.skill != null && entry.skill.damage == null)
                {
                    if (entry.skill.heal != null || entry.skill.absorb != null)
                    {
                        entry.swingtype = SwingTypeEnum.Healing;
                    }
                    else if (entry.skill.powerheal != null)
                    {
                        entry.swingtype = SwingTypeEnum.PowerHealing;
                    }
                    else if (entry.skill.enmity != null)
                    {
                        entry.swingtype = SwingTypeEnum.Threat;
                    }
                    else if (entry.skill.buffs != null)
                    {
                        entry.swingtype = SwingTypeEnum.Buff;
                    }
                    else if (entry.skill.dispel)
                    {
                        entry.swingtype = SwingTypeEnum.Dispel;
                    }

                }
                this._actEvent.ProcessLogEntry(entry);
            }
        }


        /// <summary>
        /// Fills the entry from named regex groups; a group that did not match gives an empty
        /// string, 0 or false, so handlers can test the fields without checking the groups.
        /// </summary>
        private void ParseRegexMatch(Match m, LogEntry entry)
        {
            entry.actor = m.Groups["actor"].Success ? this._resourceData.NameResource.FixCombatantName(m.Groups["actor"].Value.ToLower()) : "";
            entry.target = m.Groups["target"].Success ? this._resourceData.NameResource.FixCombatantName(m.Groups["target"].Value.ToLower()) : "";
            // Parsed with the invariant culture as a 32-bit integer; the amount text must
            // therefore hold digits only.
            entry.amount = m.Groups["amount"].Success ? Convert.ToInt32(m.Groups["amount"].Value, CultureInfo.InvariantCulture) : 0;
            entry.skillname = m.Groups["skillname"].Success ? m.Groups["skillname"].Value.ToLower() : "";
            // The default swing type is Autoattack only when the lowercased skill name equals the
            // auto-attack name, and NonMelee otherwise; the heal-type check below can override it.
            entry.swingtype = entry.skillname == this._resourceData.AutoAttackSkillName ? SwingTypeEnum.Autoattack : SwingTypeEnum.NonMelee;
            entry.IsCritical = m.Groups["critical"].Success | m.Groups["criticaldirect"].Success;
            entry.IsDirectHit = m.Groups["direct"].Success | m.Groups["criticaldirect"].Success;
            entry.IsParry = m.Groups["parried"].Success;
            entry.IsBlocked = m.Groups["blocked"].Success;
            var mma = m.Groups["amount2"].Success ? m.Groups["amount2"].Value : "";
            // Takes the number between "(" and "%)": for "(35%)" the indexes are 0 and 3, giving
            // "35". An empty group gives −1 for both, so the test fails and amount2 is left alone.
            if (mma.IndexOf("(") < mma.IndexOf("%)"))
                entry.amount2 = int.Parse(mma.Substring(mma.IndexOf('(') + 1, mma.IndexOf("%)") - mma.IndexOf("(") - 1), CultureInfo.InvariantCulture);
            if (m.Groups["healtype"].Success)
            {
                // Localized spellings of HP and MP select Healing or PowerHealing; any other value
                // keeps the earlier swing type.
                if (m.Groups["healtype"].Value == "HP" || m.Groups["healtype"].Value == "PV" || m.Groups["healtype"].Value == "LP" || m.Groups["healtype"].Value == "ＨＰ")
                {
                    entry.swingtype = SwingTypeEnum.Healing;
                }
                else if (m.Groups["healtype"].Value == "MP" || m.Groups["healtype"].Value == "PM")
                {
                    entry.swingtype = SwingTypeEnum.PowerHealing;
                }
            }

            if (m.Groups["damagetype"] != null && m.Groups["damagetype"].Success)
            {
                var damagetype = m.Groups["damagetype"].Value.ToLower();
                // Casting verbs in several languages give "Spell", and using or readying verbs
                // give "Melee"; any other verb leaves DamageType unchanged.
                if (damagetype == "cast" || damagetype == "casts" || damagetype == "lance" || damagetype == "wirkt" || damagetype == "wirkst")
                {
                    entry.DamageType = "Spell";
                }
                else if (damagetype == "use" || damagetype == "uses" || damagetype == "utilise" || damagetype == "utilisez" || damagetype == "setzt" || damagetype == "verwendet")
                {
                    entry.DamageType = "Melee";
                }
                else if (damagetype == "ready" || damagetype == "readies" || damagetype == "prépare")
                {
                    entry.DamageType = "Melee";
                }
            }
	    
            // The skill is looked up only when a name was captured and the actor is not in
            // NonPetNames.
            if (!string.IsNullOrEmpty(entry.skillname) && !this._resourceData.NameResource.NonPetNames.Contains(entry.actor))
            {
                entry.skill = this._resourceData.AbilityResource.GetAbilityByName(entry.skillname);
            }
        }

        /// <summary>
        /// Normalizes message text before matching: removes control-delimited segments, strips some
        /// private-use sequences, trims and turns null characters into spaces.
        /// </summary>
        private string CleanText(string data)
        {
            var line = data.Replace("\uE06F", "⇒");
            // Each pass removes from a 0x02 through the next 0x03: "a\x02xx\x03b" becomes "ab".
            // The loop stops once no 0x02 comes before the first 0x03.
            while (line.IndexOf((char)0x02) < line.IndexOf((char)0x03) && line.IndexOf((char)0x02) >= 0)
            {
                line = (line.IndexOf((char)0x02) > 0 ? line.Substring(0, line.IndexOf((char)0x02)) : "") + line.Substring(line.IndexOf((char)0x03) + 1);
            }
            // A lone 0x02 left at the end, with no 0x03 after it, is dropped.
            if (line.Length > 0 && line.Last() == 2)
            {
                line = line.Substring(0, line.Length - 1);
            }
            line = line.Replace("", "");
            line = line.Replace("\uE0BB\uE05B", "");
            line = line.Replace("\uE0BB\uE05C", "");
            line = line.Trim();

            // Null characters become spaces after the trim, so spaces made from them at either end
            // remain.
            line = line.Replace('\0', ' ');
            return line;
        }
    }
}
