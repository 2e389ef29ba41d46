/*
 * Turns split game log lines into combat records for ACT. It resolves hex IDs through the
 * combatant history and the resource tables, then hands the results to the ACT event sink, the
 * buff history, the skill history and the DoT simulator. Process picks a handler by line type.
 * Action lines are cut down to sixteen hex fields, which ProcessAbilityData walks in flag/value
 * pairs. ProcessSubEntry classifies each pair, and GetProcSkillName names effects that came from a
 * buff rather than the skill itself. Many paths read _settings, which is only ever assigned by the
 * ParseSettingsChanged handler, so the settings manager must raise that event before lines arrive.
 */
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Abilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
    /// <summary>
    /// Holds no per-line state of its own: each call gets a LogEntry that the caller prepared, plus
    /// the line's fields, and it writes resolved names back into that array and entry.
    /// </summary>
    public class LogParseData
    {
        /// <summary>
        /// Replaced whole on every ParseSettingsChanged event; it stays null until the first one.
        /// </summary>
        private ParseSettings _settings;
        private readonly ICombatantHistory _combatantHistory;
        private readonly IBuffHistory _buffHistory;
        private readonly ISkillHistory _skillHistory;
        private readonly IDoTSimulator _dotSimulator;
        private readonly IACTEvent _actEvent;
        private readonly IResourceData _resourceData;
        /// <summary>
        /// Given each newly accepted buff so that damage shield and DoT bookkeeping runs for it;
        /// see the order of calls in ProcessAbilityData and ProcessBuff.
        /// </summary>
        private readonly LogParseBuff _logParseBuff;
        public LogParseData(ISettingsManager settingsManager, ICombatantHistory combatantHistory, IBuffHistory buffHistory, ISkillHistory skillHistory, IDoTSimulator dotSimulator, IACTEvent actEvent, IResourceData resourceData, LogParseBuff logParseBuff)
        {
            // Subscribes before the fields are assigned; the handler only swaps the settings
            // object and touches nothing else.
            settingsManager.ParseSettingsChanged += ChangeSettings;

            _combatantHistory = combatantHistory;
            _buffHistory = buffHistory;
            _skillHistory = skillHistory;
            _dotSimulator = dotSimulator;
            _actEvent = actEvent;
            _resourceData = resourceData;
            _logParseBuff = logParseBuff;
        }

        private void ChangeSettings(object sender, ParseSettings config)
        {
            this._settings = config;
        }

        /// <summary>
        /// Returns what the chosen handler returns. Ignored line types count as handled (true),
        /// unknown types return false, and action lines return true only when at least one effect
        /// pair was non-empty or a fast ability was skipped.
        /// </summary>
        public bool Process(LogMessageType lineType, LogEntry entry, string[] data)
        {
            bool retVal = false;
            switch (lineType)
            {
                // Begins Casting
                case LogMessageType.BeginsCasting:
                    return ProcessStartsCastingMessage(entry, data);
                // Ability Cancel / Interrupt
                case LogMessageType.AbilityCancels:
                    return ProcessCancelAbility(entry, data);
                // DOT or HOT Tick
                case LogMessageType.TickMessage:
                    return ProcessDoTHoTTick(entry, data);
                // Death
                case LogMessageType.Death:
                    return ProcessDeath(entry, data);
                case LogMessageType.GainsEffect:
                    // Gain Effect
                    return ProcessBuff(entry, data, false);
                case LogMessageType.LosesEffect:
                // Lose Effect
                    return ProcessBuff(entry, data, true);
                // Gauge
                case LogMessageType.Gauge:
                    return ProcessGauge(entry, data);
                // These line types are accepted as handled but produce no entry and no side
                // effects.
                case LogMessageType.UseRow15:
                case LogMessageType.UseRow16:
                case LogMessageType.UseRow17:
                case LogMessageType.FlyingText:
                    // Ignoring these.
                    return true;
                // Nothing to do
                default:
                    return false;
                // Use Time and Damage
                case LogMessageType.Use:
                case LogMessageType.ActionEffect1:
                case LogMessageType.ActionEffect8:
                    // Action lines need at least 24 fields because fields 8 to 23 hold the sixteen
                    // effect words copied below; a shorter line is traced and rejected.
                    if (data.Length < 24)
                    {
                        Trace.WriteLine("Invalid log line: " + String.Join("|", data), "FFXIV_ACT_Plugin");
                        return false;
                    }

                    // Process Row 2
                    entry.SkillID = Convert.ToUInt32(data[4], 16);
                    
                    entry.skill = _resourceData.AbilityResource.GetAbilityByID(entry.SkillID);

                    // A missing name becomes an empty string so later string checks need no null
                    // test. A resolved name overwrites field 5 of the caller's array in proper
                    // case.
                    entry.skillname = _resourceData.GetSkillNameByID(entry.SkillID) ?? "";
                    if (!String.IsNullOrEmpty(entry.skillname))
                    {
                        data[5] = StringHelper.ToProperCase(entry.skillname);
                    }

                    // Field 2 is the acting combatant's hex ID.
                    entry.ActorID = Convert.ToUInt32(data[2], 16);

                    entry.Actor = _combatantHistory.GetCombatant(entry.ActorID);
                    // An actor missing from the combatant history drops the whole line before any
                    // effect is looked at, so nothing is emitted for it.
                    if (entry.Actor == null) 
                    {
                        return false;
                    }

                    // The caller's array gets the proper-cased actor name in place of field 3.
                    data[3] = StringHelper.ToProperCase(entry.Actor.name);

                    // Non Damage/Healing action has only Row 1 & 2
                    if (lineType == LogMessageType.Use || lineType == LogMessageType.ActionEffect1 || lineType == LogMessageType.ActionEffect8)
                    {
                        // Process target info from Row 2
                        entry.TargetID = Convert.ToUInt32(data[6], 16);
                        entry.Target = _combatantHistory.GetCombatant(entry.TargetID);
                        // As with the actor, an unknown target rejects the line.
                        if (entry.Target == null) 
                        {
                            return false;
                        }
                        data[7] = StringHelper.ToProperCase(entry.Target.name);

                        // Know target info from Row 2, process damage/healing info from Row 3 - 18

                        var result = new string[16];
                        for (int i = 0; i < 16; i++)
                        {
                            result[i] = data[8 + i];
                        }

                        // Target HP fields are optional. When they are missing the entry keeps its
                        // prior values; when parsing fails, TryParse writes zero.
                        if (data.Length >= 26)
                        {
                            uint.TryParse(data[24], NumberStyles.Any, CultureInfo.InvariantCulture, out entry.TargetCurrentHP);
                            uint.TryParse(data[25], NumberStyles.Any, CultureInfo.InvariantCulture, out entry.TargetMaxHP);
                        }

                        // Actor HP sits in fields 33 and 34 and is only read when the line is that
                        // long.
                        if(data.Length >= 35)
                        {
                            uint.TryParse(data[33], NumberStyles.Any, CultureInfo.InvariantCulture, out entry.ActorCurrentHP);
                            uint.TryParse(data[34], NumberStyles.Any, CultureInfo.InvariantCulture, out entry.ActorMaxHP);
                        }

                        // For skill 3581 the first pair is overwritten. After padding, "0f"
                        // becomes flag word "0000000f", whose last byte 0x0f is status type 15, a
                        // buff. The value word is 808 written as four hex digits plus "0000",
                        // giving "03280000": buff ID 0x0328 = 808, and the 0x80 bit of its middle
                        // byte is clear, so the buff lands on the target.
                        if (entry.SkillID == 3581)
                        {
                            result[0] = "0f";
                            result[1] = (808).ToString("x4") + "0000";
                        }

                        // With network scanning disabled, autoattacks reject the line, and skills
                        // flagged isfastability count as handled without their effects being
                        // processed or emitted.
                        if (_settings.DisableNetworkScan)
                        {
                            if (this._resourceData.IsAutoattackSkill(entry.SkillID, entry.skillname))
                            {
                                return false;
                            }

                            if (entry.skill != null && entry.skill.isfastability)
                            {
                                return true;
                            }
                        }

                        // retVal stays false unless at least one of the eight pairs had a non-zero
                        // flag word.
                        if (ProcessAbilityData(entry, result))
                        {
                            retVal = true;
                        }
                    }

                    return retVal;
            }
        }

        /// <summary>
        /// Walks eight flag/value pairs. Each non-empty pair becomes its own LogEntry or BuffEntry,
        /// aimed at the target or back at the actor depending on a bit in the value word.
        /// bDamageProcessed and bHealingProcessed mark that the skill's own hit or heal has been
        /// used, so that later pairs of the same kind are credited to proc buffs instead. Returns
        /// true when any pair had a non-zero flag word, even if every pair was then skipped.
        /// </summary>
        public bool ProcessAbilityData(LogEntry entry, string[] ability)
        {
            bool retVal = false;
            bool bDamageSeen = false;
            bool bDamageProcessed = false;
            bool bHealingProcessed = false;
            string log;

            // Process Row3-18 of ActionEffects
            for (int i = 0; i < 16; i += 2)
            {
                // Padding to eight hex digits lets every later Substring use fixed offsets; "1"
                // becomes "00000001".
                string data1 = ability[i].PadLeft(8, '0');
                string data2 = ability[i + 1].PadLeft(8, '0');
                // An all-zero flag word marks an empty slot. It is skipped without setting retVal.
                if (data1 == "00000000")
                {
                    continue;
                }
                retVal = true;
                // If it is an Effect on a Target, AOE
                if ((Convert.ToInt16(data2.Substring(4, 2), 16) & 0x80) == 0)
                {
                    // A fresh copy per pair lets one action report several separate hits, heals or
                    // buffs. Amount, swing type and the crit and direct-hit flags are filled in by
                    // ProcessSubEntry.
                    LogEntry entry2 = new LogEntry
                    {
                        Timestamp = entry.Timestamp,
                        TimeInterval = entry.TimeInterval,
                        IsImport = entry.IsImport,
                        ZoneID = entry.ZoneID,
                        SkillID = entry.SkillID,
                        skillname = entry.skillname,
                        ActorID = entry.ActorID,
                        Actor = entry.Actor,
                        TargetID = entry.TargetID,
                        Target = entry.Target,
                        Logline = entry.Logline,
                        TargetCurrentHP = entry.TargetCurrentHP,
                        TargetMaxHP = entry.TargetMaxHP,
                        ActorCurrentHP = entry.ActorCurrentHP,
                        ActorMaxHP = entry.ActorMaxHP
                    };
                    // False means an irrelevant or unknown status type; the pair is dropped, but
                    // retVal has already been set.
                    if (!ProcessSubEntry(entry2, data1, data2))
                    {
                        continue;
                    }
                    if (entry2.swingtype == SwingTypeEnum.Ability)
                    {
                        // Set Skill Name if Proc/Damage Shield
                        if (bDamageProcessed || (entry.skill != null && entry.skill.damage == null))
                        {
                            entry2.SkillID = 0;
                            entry2.skillname = GetProcSkillName(entry2, true, true, entry.amount);
                        }
                        else
                        {
                            // The copy starts without a skill object, so it borrows the parent's
                            // skill to reach the potency data below.
                            if (entry2.skill == null)
                            {
                                entry2.skill = entry.skill;
                            }
                            // Potency for an autoattack is amount, divided by 1.5 on a crit,
                            // divided by the actor's base potency. A crit of 300 against base 100
                            // gives 300 / 1.5 / 100 = 2.
                            if (this._resourceData.IsAutoattackSkill(entry2.SkillID, entry2.skillname))
                            {
                                // If we are parsing potency, do it again.
                                if (_settings.ParsePotency && entry2.Actor != null && entry2.Actor.GetBasePotency(false) > 0)
                                {
                                    entry2.Potency = (int)((decimal)entry2.amount / (entry2.IsCritical ? 1.5m : 1) / entry2.Actor.GetBasePotency(false));
                                }
                                entry2.swingtype = SwingTypeEnum.Autoattack;
                            }
                            else
                            {
                                entry2.swingtype = SwingTypeEnum.Ability;

                                if (_settings.ParsePotency)
                                {
                                    if (entry2.skill != null && entry2.skill.damage != null)
                                    {
                                        // Combo potency is chosen when amount2, the signed top
                                        // byte of the flag word, is positive; otherwise normal
                                        // potency is used. Buff effects on potency are applied by
                                        // the combatant history.
                                        entry2.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect(entry2.amount2 > 0 ? (decimal)entry2.skill.damage.combopotency : entry2.skill.damage.potency, entry2.Actor, entry2.Target, entry2.skillname, entry2.skill, null, entry2.Timestamp, 0, entry2.swingtype, entry2.ZoneID, out log);
                                    }
                                }
                            }
                            // After this, bDamageProcessed sends every later damage pair of the
                            // action down the proc path above.
                            _combatantHistory.RecalculateCombatantPotency(entry2);
                            bDamageProcessed = true;
                        }
                    }
                    else if (entry2.swingtype == SwingTypeEnum.Healing)
                    {
                        // Only the first heal pair of a skill with heal data is treated as the
                        // skill's own heal. Later heal pairs go to the absorb check or to the proc
                        // lookup.
                        if (!bHealingProcessed && entry.skill != null && entry.skill.heal != null)
                        {
                            if (entry2.skill == null)
                            {
                                entry2.skill = entry.skill;
                            }
                            
                            if (_settings.ParsePotency)
                            {
                                entry2.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect((decimal)entry2.skill.heal.potency,
                                entry2.Actor, entry2.Target, entry2.skillname, entry2.skill, null, entry2.Timestamp, 0, entry2.swingtype, entry2.ZoneID, out log);
                            }

                            bHealingProcessed = true;
                            // Heals from skills that grant a damage shield buff are also recorded
                            // in the skill history.
                            if (entry2.skill.buffs.Any(x => x.damageshield))
                            {
                                // Add the damage shield to skill history, to be used when percentages of max HP
                                this._skillHistory.AddHealForDamageShield(entry2);
                            }
                            // Overheal is the part of the heal beyond the missing HP, and only
                            // when current HP is known, above zero and not above max. With max
                            // 10000, current 9000 and a heal of 1500, the missing HP is 1000, so
                            // overheal is 500.
                            if(entry2.TargetCurrentHP > 0 && entry2.TargetMaxHP >= entry2.TargetCurrentHP && entry2.amount > entry2.TargetMaxHP - entry2.TargetCurrentHP)
                            {
                                entry2.overhealAmount = entry2.amount - (entry2.TargetMaxHP - entry2.TargetCurrentHP);
                            }
                            _combatantHistory.RecalculateCombatantPotency(entry2);
                        }
                        // Check for absorb
                        else if (!bHealingProcessed && entry.skill != null && entry.skill.absorb != null && (entry.amount * entry.skill.absorb.percent / 100) == entry2.amount)
                        {
                            // absorb switch
                            entry2.ActorID = entry2.TargetID;
                            entry2.Actor = entry2.Target;
                            entry2.DamageType = "absorb";
                            bHealingProcessed = true;
                        }
                        else
                        {
                            // Any other heal is looked up as a heal proc on the target side. When
                            // the resolved skill's first proc buff is of Absorb type, DamageType
                            // becomes "Absorb".
                            entry2.skillname = GetProcSkillName(entry2, false, true, entry.amount);
                            entry2.skill = _resourceData.AbilityResource.GetAbilityByName(entry2.skillname);
                            if (entry2.skill != null)
                            {
                                entry2.SkillID = entry2.skill.id;
                                if (entry2.skill.buffs.Any(x => x.proc != null))
                                {
                                    entry2.DamageType = entry2.skill.buffs.FirstOrDefault(x => x.proc != null).proc.proctype == ProcType.Absorb
                                        ? "Absorb"
                                        : "";
                                }
                            }
                            else // should not happen
                            {
                                entry2.SkillID = 0;
                                entry2.DamageType = "Absorb";
                            }
                            // Absorb heals are re-credited to the target, who then appears as both
                            // actor and target.
                            if (entry2.DamageType == "Absorb")
                            {
                                entry2.ActorID = entry2.TargetID;
                                entry2.Actor = entry2.Target;
                            }
                        }
                    }
                    else if (entry2.swingtype == SwingTypeEnum.Buff)
                    {
                        // A target-side status effect becomes a BuffEntry carrying the parent's
                        // actor, target, HP values and timing, with Ability as its source.
                        BuffEntry buff = new BuffEntry
                        {
                            Logline = entry.Logline,
                            Timestamp = entry.Timestamp,
                            TimeInterval = entry.TimeInterval,
                            IsImport = entry.IsImport,
                            ZoneID = entry.ZoneID,
                            SkillID = entry.SkillID,
                            skill = entry.skill,
                            skillname = entry.skillname,
                            ActorID = entry.ActorID,
                            Actor = entry.Actor,
                            TargetID = entry.TargetID,
                            Target = entry.Target,
                            TargetCurrentHP = entry.TargetCurrentHP,
                            TargetMaxHP = entry.TargetMaxHP,
                            ActorCurrentHP = entry.ActorCurrentHP,
                            ActorMaxHP = entry.ActorMaxHP
                        };
                        buff.Source = BuffEntry.BuffSource.Ability;
                        buff.swingtype = SwingTypeEnum.Buff;
                        // The buff ID is the first four hex digits of the value word, for example
                        // "0328" giving 808.
                        buff.BuffID = Convert.ToUInt32(data2.Substring(0, 4), 16);
                        buff.buff = _resourceData.AbilityResource.GetBuffById(buff.BuffID);
                        buff.skillname = _resourceData.GetBuffNameByID(buff.BuffID).ToLower();
                        // Dummy values are used
                        if (buff.buff != null && buff.buff.duration > 0)
                        {
                            buff.amount = ACTWrapper.Dnum_Unknown;
                            buff.Duration = buff.buff.duration;
                        }
                        else
                        {
                            buff.amount = ACTWrapper.Dnum_Unknown;
                            buff.Duration = 9999;
                        }
                        buff.buffstacks = 1;
                        if (buff.buff != null)
                        {
                            // For stacking buffs, the top byte of the flag word holds the stack
                            // count, so "03…" gives 3 stacks. A zero count is raised to 1.
                            if (buff.buff.effects.Any(x => x.isstacked))
                            {
                                buff.buffstacks = Convert.ToByte(data1.Substring(0, 2), 16);
                                if (buff.buffstacks == 0)
                                {
                                    buff.buffstacks = 1;
                                }
                            }
                        }
                        // Save full data for Aura Counter compatability
                        buff.ExtraBytes = data1.Substring(0, 6);
                        // Fill Proc data
                        if (buff.buff != null && buff.buff.proc != null)
                        {
                            // Only procs triggered on amount, crit or damage record characters 4–5
                            // as AmountByte and 2–3 as CritByte. Damage and element types come
                            // from the proc definition when they are non-zero.
                            if (buff.buff.proc.triggertype == TriggerType.OnAmount || buff.buff.proc.triggertype == TriggerType.OnCrit || buff.buff.proc.triggertype == TriggerType.OnDamage)
                            {
                                buff.AmountByte = Convert.ToByte(data1.Substring(4, 2), 16);
                                buff.CritByte = Convert.ToByte(data1.Substring(2, 2), 16);
                                if (buff.buff.proc.damagetype != 0)
                                {
                                    buff.DamageTypeEnum = buff.buff.proc.damagetype;
                                }
                                if (buff.buff.proc.elementtype != 0)
                                {
                                    buff.ElementTypeEnum = buff.buff.proc.elementtype;
                                }
                                else if (buff.buff.proc.damagetype == DamageType.Magical) // A few magic procs are missing ElementType
                                {
                                    buff.ElementTypeEnum = ElementType.Magic;
                                }
                            }
                        }
                        // If this is a repeat of last buff seen
                        if (_buffHistory.GetBuffForCombatant(buff.ActorID, buff.TargetID, buff.Timestamp, buff.BuffID, 2).Any(x => entry.Timestamp.Subtract(x.Timestamp).TotalSeconds < 2))
                        {
                            continue;
                        }
                        // Damage shield and DoT handling run first, then the buff is emitted, then
                        // it is added to history. Because it is added last, later pairs and later
                        // lines see it in the two-second repeat check.
                        _logParseBuff.ProcessBuffDamageShieldAndDoT(buff);
                        _actEvent.ProcessLogEntry(buff);
                        _buffHistory.AddBuffWithIDs(buff);
                        continue;
                    }
                    // Process Log
                    _actEvent.ProcessLogEntry(entry2);
                    continue;
                }
                // If it is effect on an Actor, switch
                LogEntry entry3 = new LogEntry
                {
                    Timestamp = entry.Timestamp,
                    TimeInterval = entry.TimeInterval,
                    IsImport = entry.IsImport,
                    ZoneID = entry.ZoneID,
                    SkillID = entry.SkillID,
                    skillname = entry.skillname,
                    // Switch around actor/target
                    ActorID = entry.TargetID,
                    Actor = entry.Target,
                    TargetID = entry.ActorID,
                    Target = entry.Actor,
                    Logline = entry.Logline,
                    TargetCurrentHP = entry.TargetCurrentHP,
                    TargetMaxHP = entry.TargetMaxHP,
                    ActorCurrentHP = entry.ActorCurrentHP,
                    ActorMaxHP = entry.ActorMaxHP
                };

                // The same classification as the target-side branch; rejected pairs are skipped.
                if (!ProcessSubEntry(entry3, data1, data2))
                {
                    continue;
                }
                if (entry3.swingtype == SwingTypeEnum.Ability)
                {
                    // Set Skill Name if Proc/Damage Shield
                    if (bDamageSeen)
                    {
                        entry3.SkillID = 0x986;
                        entry3.skillname = _resourceData.GetSkillNameByID(entry3.SkillID);
                        if (this._resourceData.IsAutoattackSkill(entry3.SkillID, entry3.skillname))
                        {
                            // If we are parsing potency, do it again.
                            if (_settings.ParsePotency && entry3.Actor != null && entry3.Actor.GetBasePotency(false) > 0)
                            {
                                entry3.Potency = (int)((decimal)entry3.amount / (entry3.IsCritical ? 1.5m : 1) / entry3.Actor.GetBasePotency(false));
                            }
                            entry3.swingtype = SwingTypeEnum.Autoattack;
                        }
                        else
                        {
                            entry3.swingtype = SwingTypeEnum.Ability;
                        }
                    }
                    else
                    {
                        // Damage landing back on the original actor is named after a proc buff.
                        // bTarget is false here, so buffs on the original target are not filtered
                        // out of the lookup.
                        entry3.SkillID = 0;
                        entry3.skillname = GetProcSkillName(entry3, true, false, entry.amount);
                    }
                }
                else if (entry3.swingtype == SwingTypeEnum.Healing)
                {
                    // switch actor/target for healing
                    entry3.ActorID = entry3.TargetID;
                    entry3.Actor = entry3.Target;

                    // Skill 0xDD5 passes this test even after a heal has already been processed;
                    // any other skill's heal is only taken once per action.
                    if (entry.skill != null && entry.skill.heal != null && (!bHealingProcessed || entry3.SkillID == 0xDD5))
                    {
                        bHealingProcessed = true;
                        if (entry3.skill == null)
                        {
                            entry3.skill = entry.skill;
                        }
                        
                        if (_settings.ParsePotency)
                        {
                            entry3.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect((decimal)entry3.skill.heal.potency,
                            entry3.Actor, entry3.Target, entry3.skillname, entry3.skill, null, entry3.Timestamp, 0, entry3.swingtype, entry3.ZoneID, out log);
                        }

                        // The damage shield test reads the parent entry's skill, which is the same
                        // object assigned to entry3.skill just above.
                        if (entry.skill.buffs.Any(x => x.damageshield))
                        {
                            // Add the damage shield to skill history, to be used when percentages of max HP
                            this._skillHistory.AddHealForDamageShield(entry3);
                        }
                        // Same overheal rule as the target-side heal: the amount beyond missing
                        // HP, counted only when HP values are consistent.
                        if (entry3.TargetCurrentHP > 0 && entry3.TargetMaxHP >= entry3.TargetCurrentHP && entry3.amount > (entry3.TargetMaxHP - entry3.TargetCurrentHP))
                        {
                            entry3.overhealAmount = entry3.amount - (entry3.TargetMaxHP - entry3.TargetCurrentHP);
                        }
                        _combatantHistory.RecalculateCombatantPotency(entry3);
                    }
                    // Check for absorb
                    else if (!bHealingProcessed && entry.skill != null && entry.skill.absorb != null && (entry.amount * entry.skill.absorb.percent / 100) == entry3.amount)
                    {
                        // Absorb
                        entry3.DamageType = "Absorb";
                        bHealingProcessed = true;
                    }
                    else
                    {
                        // Any other self-heal is named from the proc lookup and always marked as
                        // an absorb with no skill ID.
                        entry3.skillname = GetProcSkillName(entry3, false, true, entry.amount);
                        entry3.SkillID = 0;
                        entry3.DamageType = "Absorb";
                    }
                }
                else if (entry3.swingtype == SwingTypeEnum.PowerHealing)
                {
                    // switch actor/target for healing
                    entry3.ActorID = entry3.TargetID;
                    entry3.Actor = entry3.Target;
                }
                else if (entry3.swingtype == SwingTypeEnum.Buff)
                {
                    // An actor-side status effect is recorded on the original actor, who is both
                    // source and target.
                    BuffEntry buff = new BuffEntry
                    {
                        Logline = entry.Logline,
                        Timestamp = entry.Timestamp,
                        TimeInterval = entry.TimeInterval,
                        IsImport = entry.IsImport,
                        SkillID = entry.SkillID,
                        skill = entry.skill,
                        skillname = entry.skillname,
                        ZoneID = entry.ZoneID,
                        // the actor is also the target
                        ActorID = entry.ActorID,
                        Actor = entry.Actor,
                        TargetID = entry.ActorID,
                        Target = entry.Actor,
                        TargetCurrentHP = entry.TargetCurrentHP,
                        TargetMaxHP = entry.TargetMaxHP,
                        ActorCurrentHP = entry.ActorCurrentHP,
                        ActorMaxHP = entry.ActorMaxHP
                    };
                    buff.Source = BuffEntry.BuffSource.Ability;
                    buff.swingtype = SwingTypeEnum.Buff;
                    buff.BuffID = Convert.ToUInt32(data2.Substring(0, 4), 16);
                    buff.buff = _resourceData.AbilityResource.GetBuffById(buff.BuffID);
                    buff.skillname = _resourceData.GetBuffNameByID(buff.BuffID).ToLower();
                    // Dummy values are used
                    if (buff.buff != null && buff.buff.duration > 0)
                    {
                        buff.amount = ACTWrapper.Dnum_Unknown;
                        buff.Duration = buff.buff.duration;
                    }
                    else
                    {
                        buff.amount = ACTWrapper.Dnum_Unknown;
                        buff.Duration = 9999;
                    }
                    // Self-targeted buffs keep the original actor. For any other buff the
                    // lowercase actor name field is set to "unknown".
                    if (buff.buff != null && buff.buff.targettype == TargetType.Self)
                    {
                        // Only apply effects to self to prevent warnings
                        buff.ActorID = entry.ActorID;
                        buff.Actor = entry.Actor;
                    }
                    else
                    {
                        buff.actor = "unknown";
                    }
                    // Stack count, ExtraBytes and proc bytes follow the same rules as the
                    // target-side buff above.
                    buff.buffstacks = 1;
                    if (buff.buff != null)
                    {
                        if (buff.buff.effects.Any(x => x.isstacked))
                        {
                            buff.buffstacks = Convert.ToByte(data1.Substring(0, 2), 16);
                            if (buff.buffstacks == 0)
                            {
                                buff.buffstacks = 1;
                            }
                        }
                    }
                    // Save full data for Aura Counter compatability
                    buff.ExtraBytes = data1.Substring(0, 6);
                    // Fill Proc data
                    if (buff.buff?.proc != null)
                    {
                        if (buff.buff.proc.triggertype == TriggerType.OnAmount || buff.buff.proc.triggertype == TriggerType.OnCrit || buff.buff.proc.triggertype == TriggerType.OnDamage)
                        {
                            buff.AmountByte = Convert.ToByte(data1.Substring(4, 2), 16);
                            buff.CritByte = Convert.ToByte(data1.Substring(2, 2), 16);
                            if (buff.buff.proc.damagetype != 0)
                            {
                                buff.DamageTypeEnum = buff.buff.proc.damagetype;
                            }
                            if (buff.buff.proc.elementtype != 0)
                            {
                                buff.ElementTypeEnum = buff.buff.proc.elementtype;
                            }
                            else if (buff.buff.proc.damagetype == DamageType.Magical) // A few magic procs are missing ElementType
                            {
                                buff.ElementTypeEnum = ElementType.Magic;
                            }
                        }
                    }
                    // if this is a repeat of last buff seen
                    if (_buffHistory.GetBuffForCombatant(buff.ActorID, buff.TargetID, buff.Timestamp, buff.BuffID, 2).Any(x => entry.Timestamp.Subtract(x.Timestamp).TotalSeconds < 2))
                    {
                        continue;
                    }
                    _logParseBuff.ProcessBuffDamageShieldAndDoT(buff);
                    _actEvent.ProcessLogEntry(buff);
                    _buffHistory.AddBuffWithIDs(buff);
                    continue;
                }
                // Process Log
                _actEvent.ProcessLogEntry(entry3);
            }

            return retVal;
        }

        /// <summary>
        /// Handles a cancel or interrupt line of at least 7 fields. The swing type is inferred from
        /// the skill data: heal data means Healing, buffs without damage data means Buff, and
        /// everything else, including unknown skills, means Ability.
        /// </summary>
        public bool ProcessCancelAbility(LogEntry entry, string[] data)
        {
            if (data.Length < 7)
            {
                Trace.WriteLine("Invalid log line: " + String.Join("|", data), "FFXIV_ACT_Plugin");
                return false;
            }

            entry.SkillID = Convert.ToUInt32(data[4], 16);
            entry.skillname = (this._resourceData.GetSkillNameByID(entry.SkillID) ?? "").ToLower();
            entry.skill = _resourceData.AbilityResource.GetAbilityByID(entry.SkillID);
            if (entry.skill != null && entry.skill.heal != null)
            {
                entry.swingtype = SwingTypeEnum.Healing;
            }
            else if (entry.skill != null && entry.skill.damage == null && entry.skill.buffs.Any())
            {
                entry.swingtype = SwingTypeEnum.Buff;
            }
            else
            {
                entry.swingtype = SwingTypeEnum.Ability;
            }
            // Only the exact words "Cancelled" and "Interrupted" in field 6 are accepted; anything
            // else is traced and rejected.
            if (data[6] == "Cancelled")
            {
                entry.IsCancelled = true;
            }
            else if (data[6] == "Interrupted")
            {
                entry.IsInterrupted = true;
            }
            else
            {
                Trace.WriteLine("Unrecognized ability cancellation type.", "FFXIV_ACT_Plugin");
                return false;
            }

            entry.ActorID = Convert.ToUInt32(data[2], 16);
            entry.Actor = _combatantHistory.GetCombatant(entry.ActorID);

            // A cancelled cast is recorded on the caster alone, so actor and target are the same
            // combatant, which may be null when unknown.
            entry.TargetID = entry.ActorID;
            entry.Target = entry.Actor;

            // Out of combat the line counts as handled but nothing is emitted.
            if (ACTWrapper.InCombat)
            {
                _actEvent.ProcessLogEntry(entry);
            }
            return true;
        }

        /// <summary>
        /// Handles DoT and HoT tick lines. Field 2 is the combatant's hex ID, field 5 the buff ID
        /// and field 6 the amount, all in hex; "3E8" becomes 1000. Any kind other than "DoT" or
        /// "HoT" in field 4 returns false. The result comes from the DoT simulator.
        /// </summary>
        public bool ProcessDoTHoTTick(LogEntry entry, string[] data)
        {
            bool retVal = false;
            if (data.Length < 7)
            {
                Trace.WriteLine("Invalid log line: " + String.Join("|", data), "FFXIV_ACT_Plugin");
                return false;
            }

            if (data[4] == "DoT")
            {
                var damage = Convert.ToInt32(data[6], 16);
                var buffid = Convert.ToUInt32(data[5], 16);
                var actorId = Convert.ToUInt32(data[2], 16);
                Combatant actor = _combatantHistory.GetCombatant(actorId);
                entry.swingtype = SwingTypeEnum.DoT;
                entry.Logline = "DoT Tick on " + (actor == null ? data[2] : StringHelper.ToProperCase(actor.name)) + " for " + damage.ToString(CultureInfo.InvariantCulture) + " damage.";

                // A buff ID tied to a proc not triggered by damage is dropped to 0. A kept ID puts
                // the buff's name in front of the log line.
                if (buffid > 0)
                {
                    var buffData = _resourceData.AbilityResource.GetBuffById(buffid);
                    if (buffData != null && buffData.proc != null && buffData.proc.triggertype != TriggerType.OnDamage)
                    {
                        buffid = 0;
                    }
                    else
                    {
                        entry.Logline = StringHelper.ToProperCase(_resourceData.GetBuffNameByID(buffid)) + " " + entry.Logline;
                    }
                }
                // A missing buff ID reaches the simulator as uint.MaxValue. The last two arguments
                // here mean damage with no overheal.
                retVal = _dotSimulator.ProcessFullDoTTick(entry, (buffid == 0) ? uint.MaxValue : buffid, actorId, (actor == null) ? "Unknown" : actor.name, damage, false, 0);
            }
            else if (data[4] == "HoT")
            {
                var healing = Convert.ToInt32(data[6], 16);
                var buffid = Convert.ToUInt32(data[5], 16);
                var targetId = Convert.ToUInt32(data[2], 16);
                Combatant target = _combatantHistory.GetCombatant(targetId);
                entry.swingtype = SwingTypeEnum.HoT;
                // data[7] & data[8] are current & max hp
                int overhealAmount = 0;
                // The current and max HP fields are optional. Without them the amount passed on
                // stays zero. Overheal is the part of the tick beyond the missing HP, by the same
                // rule as an action line's heal.
                if (data.Length > 8)
                {
                    int.TryParse(data[7], NumberStyles.Any, CultureInfo.InvariantCulture, out int currentHP);
                    int.TryParse(data[8], NumberStyles.Any, CultureInfo.InvariantCulture, out int maxHP);
                    // With current 9500, max 10000 and a tick of 800, missing HP is 500, so
                    // overheal is 300.
                    if (currentHP > 0 && maxHP >= currentHP && healing > maxHP - currentHP)
                    {
                        overhealAmount = healing - (maxHP - currentHP);
                    }
                }
                entry.Logline = "HoT Tick on " + (target == null ? data[2] : StringHelper.ToProperCase(target.name)) + " for " + healing.ToString(CultureInfo.InvariantCulture) + " damage.";
                if (buffid > 0)
                {
                    var buffData = _resourceData.AbilityResource.GetBuffById(buffid);
                    if (buffData != null && buffData.proc != null && buffData.proc.triggertype != TriggerType.OnDamage)
                    {
                        buffid = 0;
                    }
                    else
                    {
                        entry.Logline = StringHelper.ToProperCase(_resourceData.GetBuffNameByID(buffid)) + " " + entry.Logline;
                    }
                }
                // HoT ticks pass true and the computed overheal, using the same buff ID rule as
                // DoT ticks.
                retVal = _dotSimulator.ProcessFullDoTTick(entry, (buffid == 0) ? uint.MaxValue : buffid, targetId, (target == null) ? "Unknown" : target.name, healing, true, overhealAmount);
            }
            return retVal;
        }

        /// <summary>
        /// Only builds a text line and emits nothing. The skill ID is printed in upper-case hex, so
        /// 29 becomes "1D". An unknown skill shows as "skill_" plus the decimal ID, and unknown
        /// combatants show as "Unknown".
        /// </summary>
        public bool ProcessStartsCastingMessage(LogEntry entry, string[] data)
        {
            if (data.Length < 7)
            {
                Trace.WriteLine("Invalid log line: " + String.Join("|", data), "FFXIV_ACT_Plugin");
                return false;
            }

            uint actorId = Convert.ToUInt32(data[2], 16);
            Combatant actor = _combatantHistory.GetCombatant(actorId);

            uint skillId = Convert.ToUInt32(data[4], 16);
            string skillname = StringHelper.ToProperCase(_resourceData.GetSkillNameByID(skillId));

            uint targetId = Convert.ToUInt32(data[6], 16);
            Combatant target = _combatantHistory.GetCombatant(targetId);
            entry.Logline = skillId.ToString("X2") + ":" + StringHelper.ToProperCase(actor == null ? "unknown" : actor.name) + " starts using " + (String.IsNullOrEmpty(skillname) ? "skill_" + skillId.ToString(CultureInfo.InvariantCulture) : skillname) + " on " + StringHelper.ToProperCase(target == null ? "unknown" : target.name) + ".";
            return true;
        }

        /// <summary>
        /// Builds a text line from the unit ID, at least four hex digits so 0x10001234 prints as
        /// "10001234", then the proper-cased name. An unknown combatant leaves that part empty, and
        /// raw fields 3 to 6 follow, joined with colons. Nothing is emitted.
        /// </summary>
        public bool ProcessGauge(LogEntry entry, string[] data)
        {
            if (data.Length < 7)
            {
                Trace.WriteLine("Invalid log line: " + String.Join("|", data), "FFXIV_ACT_Plugin");
                return false;
            }

            uint unitId = Convert.ToUInt32(data[2], 16);
            Combatant combatant = _combatantHistory.GetCombatant(unitId);
            string log = unitId.ToString("X4") + ":" + (combatant?.name == null ? null : StringHelper.ToProperCase(combatant.name));
            for (int i = 3; i < 7; i++)
            {
                log += ":" + data[i];
            }
            entry.Logline = log;
            return true;
        }

        /// <summary>
        /// Field 2 is the defeated combatant and field 4 the killer. The death is emitted as a
        /// Buff-type swing with the death amount, and the method returns false.
        /// </summary>
        public bool ProcessDeath(LogEntry entry, string[] data)
        {
            bool retVal = false;
            if (data.Length < 5)
            {
                Trace.WriteLine("Invalid log line: " + String.Join("|", data), "FFXIV_ACT_Plugin");
                return false;
            }

            entry.TargetID = Convert.ToUInt32(data[2], 16);
            entry.Target = _combatantHistory.GetCombatant(entry.TargetID);
            entry.ActorID = Convert.ToUInt32(data[4], 16);
            entry.Actor = _combatantHistory.GetCombatant(entry.ActorID);
            entry.skillname = "Killing";
            entry.swingtype = SwingTypeEnum.Buff;
            entry.amount = ACTWrapper.Dnum_Death;
            entry.Logline = (entry.Target == null ? "Unknown" : StringHelper.ToProperCase(entry.Target.name)) + " was defeated by " + (entry.Actor == null ? "Unknown" : StringHelper.ToProperCase(entry.Actor.name)) + ".";
            _actEvent.ProcessLogEntry(entry);
            return retVal;
        }

        /// <summary>
        /// Handles gain and lose effect lines. It reads the buff ID from field 2, duration from
        /// field 4 as a decimal number, actor from field 5, target from field 7, stacks from field
        /// 9 in hex, and max HP from fields 10 and 11 in decimal. The buff is attributed to Network
        /// as its source, which takes precedence over buffs found in action lines.
        /// </summary>
        public bool ProcessBuff(LogEntry entry, string[] data, bool remove)
        {
            BuffEntry buffEntry = new BuffEntry();
            buffEntry.Source = BuffEntry.BuffSource.Network;
            buffEntry.Timestamp = entry.Timestamp;
            buffEntry.TimeInterval = entry.TimeInterval;
            buffEntry.IsImport = entry.IsImport;
            buffEntry.ZoneID = entry.ZoneID;
            buffEntry.Logline = entry.Logline;
            buffEntry.swingtype = SwingTypeEnum.Buff;

            buffEntry.BuffID = Convert.ToUInt32(data[2], 16);
            // A zero buff ID rejects the line.
            if (buffEntry.BuffID <= 0)
            {
                return false;
            }

            buffEntry.buff = _resourceData.AbilityResource.GetBuffById(buffEntry.BuffID);
            buffEntry.skill = _resourceData.AbilityResource.GetAbilityByBuffId(buffEntry.BuffID);
            if (buffEntry.skill != null)
            {
                buffEntry.SkillID = buffEntry.skill.id;
            }

            buffEntry.skillname = this._resourceData.GetBuffNameByID(buffEntry.BuffID);

            // An unparseable duration gives 0. dur keeps the parsed value even after Duration
            // falls back below, and the refresh logic further down reads dur, not Duration.
            double.TryParse(data[4], NumberStyles.Any, CultureInfo.InvariantCulture, out double dur);
            buffEntry.Duration = dur;

            // Temp values
            buffEntry.amount = ACTWrapper.Dnum_Unknown;
            // A zero duration takes the resource duration when it is positive, or 9999 otherwise.
            if (buffEntry.Duration == 0)
            {
                if (buffEntry.buff != null && buffEntry.buff.duration > 0)
                {
                    buffEntry.Duration = buffEntry.buff.duration;
                }
                else
                {
                    buffEntry.Duration = 9999;
                }
            }

            buffEntry.TargetID = Convert.ToUInt32(data[7], 16);
            // When the target ID is zero, a self-only buff falls back to the actor ID in field 5.
            if (buffEntry.TargetID == 0 && buffEntry.buff != null && buffEntry.buff.targettype == TargetType.Self)
            {
                buffEntry.TargetID = Convert.ToUInt32(data[5], 16);
            }

            if (buffEntry.TargetID > 0)
            {
                buffEntry.Target = _combatantHistory.GetCombatant(buffEntry.TargetID);
            }

            buffEntry.ActorID = Convert.ToUInt32(data[5], 16);
            // The value 0xE0000000 in the actor field is treated as no actor.
            if (buffEntry.ActorID == 0xE0000000)
            {
                buffEntry.ActorID = 0;
            }

            // A self-only buff without an actor uses the target, which may itself have come from
            // field 5 above.
            if (buffEntry.ActorID == 0 && buffEntry.buff != null && buffEntry.buff.targettype == TargetType.Self)
            {
                buffEntry.ActorID = buffEntry.TargetID;
            }

            if (buffEntry.ActorID > 0)
            {
                // Actor can be empty
                buffEntry.Actor = _combatantHistory.GetCombatant(buffEntry.ActorID);
            }

            if (buffEntry.buff != null)
            {
                // Field 9 is only read for buffs with a stacking effect; otherwise buffstacks
                // keeps its initial value.
                if (buffEntry.buff.effects.Any(x => x.isstacked))
                {
                    buffEntry.buffstacks = Convert.ToInt32(data[9], 16);
                }
            }

            if (!String.IsNullOrEmpty(data[10]))
            {
                // Max HP fields are decimal, unlike the hex ID fields. Field 11 is optional.
                buffEntry.TargetMaxHP = Convert.ToUInt32(data[10], CultureInfo.InvariantCulture);
            }
            if (data.Length > 11 && !String.IsNullOrEmpty(data[11]))
            {
                buffEntry.ActorMaxHP = Convert.ToUInt32(data[11], CultureInfo.InvariantCulture);
            }

            // A loss builds its log line, adds the stack count when positive, and removes the
            // matching entry from history. It is not emitted to ACT.
            if (remove)
            {
                entry.Logline =
                      buffEntry.TargetID.ToString("X8") + ":"
                    + StringHelper.ToProperCase(buffEntry.target) + " loses the effect of "
                    + StringHelper.ToProperCase(buffEntry.skillname) + " from "
                    + StringHelper.ToProperCase(buffEntry.actor) + ".";
                if (buffEntry.buffstacks > 0)
                {
                    entry.Logline += " (" + buffEntry.buffstacks.ToString(CultureInfo.InvariantCulture) + ")";
                }
                _buffHistory.RemoveBuffWithIDs(buffEntry.ActorID, buffEntry.TargetID, buffEntry.BuffID, buffEntry.Timestamp);
                return true;
            }

            entry.Logline =
                  buffEntry.TargetID.ToString("X8") + ":"
                + StringHelper.ToProperCase(buffEntry.target) + " gains the effect of "
                + StringHelper.ToProperCase(buffEntry.skillname) + " from "
                + StringHelper.ToProperCase(buffEntry.actor);
            if (buffEntry.Duration > 0)
            {
                // A duration of 30 prints as " for 30.00 Seconds.".
                entry.Logline += " for " + buffEntry.Duration.ToString("0.00", CultureInfo.InvariantCulture) + " Seconds.";
            }
            else
            {
                entry.Logline += ".";
            }
            if (buffEntry.buffstacks > 0)
            {
                entry.Logline += " (" + buffEntry.buffstacks.ToString(CultureInfo.InvariantCulture) + ")";
            }

            // Looks for entries of the same buff, actor and target in history around this line,
            // using the same window value of 2 as the repeat checks in ProcessAbilityData.
            List<BuffEntry> existingBuffEntries = _buffHistory.GetBuffForCombatant(buffEntry.ActorID, buffEntry.TargetID, buffEntry.Timestamp, buffEntry.BuffID, 2);
            if (existingBuffEntries.Any())
            {
                // When a match exists and the actor is unknown, the line is treated as handled and
                // nothing is added.
                if (buffEntry.ActorID == 0)
                {
                    return true;
                }
                // More than one match is ambiguous; it is traced and the line is dropped.
                if (existingBuffEntries.Count > 1)
                {
                    Trace.WriteLine("[" + existingBuffEntries.Count.ToString() + "] buffs for [" + buffEntry.skillname + "] + from Actor [" + buffEntry.actor + "]  on Target [" + buffEntry.Target?.ToString() + "].", "FFXIV_ACT_Plugin");
                    return true;
                }
                // A single match of the same source does not enter this block; control falls
                // through to the proc, logoff and untracked checks and may add another entry.
                if (existingBuffEntries[0].Source != buffEntry.Source)
                {
                    // Precedence for Network over Ability
                    existingBuffEntries[0].Source = buffEntry.Source;
                    // An entry already marked as ended is reopened by clearing BuffEnded, and
                    // nothing else is changed.
                    if (existingBuffEntries[0].BuffEnded != DateTime.MinValue)
                    {
                        existingBuffEntries[0].BuffEnded = DateTime.MinValue;
                    }
                    else if (dur > 0)
                    {
                        if (buffEntry.buffstacks > 0)
                        {
                            existingBuffEntries[0].buffstacks = buffEntry.buffstacks;
                        }
                        // Add ticks lost to downtime when the time gap is more than 2.5 seconds
                        if (existingBuffEntries[0].dot != null)
                        {
                            // The gap is the elapsed time plus the new duration minus the old
                            // duration. An entry 10 s old with 30 s before and 30 s now gives 10 +
                            // 30 − 30 = 10. That is above 2.5, so ceil(10 / 3) = 4 ticks are added
                            // to the DoT's maximum.
                            var difference = (entry.Timestamp - existingBuffEntries[0].Timestamp).TotalSeconds + dur - existingBuffEntries[0].Duration;
                            if (difference > 2.5)
                            {
                                existingBuffEntries[0].dot.max_tick_count += (int)Math.Ceiling(difference / 3);
                            }
                        }
                        // The existing entry takes on the new duration and timestamp, so later
                        // ticks are measured from this line.
                        existingBuffEntries[0].Duration = dur;
                        existingBuffEntries[0].Timestamp = entry.Timestamp;
                    }
                    return true;
                }
            }

            // Buffs whose proc triggers on amount, crit or damage are not added from gain lines;
            // they enter history through action lines, where the proc bytes are available.
            if (buffEntry.buff != null && buffEntry.buff.proc != null)
            {
                if (buffEntry.buff.proc.triggertype == TriggerType.OnAmount || buffEntry.buff.proc.triggertype == TriggerType.OnCrit || buffEntry.buff.proc.triggertype == TriggerType.OnDamage)
                {
                    return true;
                }
            }

            if (buffEntry.BuffID == 0x31) // Logoff
            {
                return true;
            }
            // Sometimes we have untracked dots from previous sessions that renew after being pushed back into the buff history.
            // We don't care about them.
            if (_buffHistory.HasUntrackedEntry(buffEntry.ActorID, buffEntry.TargetID, buffEntry.BuffID, buffEntry.Timestamp))
            {
                return true;
            }
            // Here the buff is added to history before damage shield handling runs for IDs 0x2D6
            // and 0x2D7, and it is emitted last.
            _buffHistory.AddBuffWithIDs(buffEntry);
            if (buffEntry.BuffID == 0x2D6 || buffEntry.BuffID == 0x2D7) // Damage Shield
            {
                _logParseBuff.ProcessBuffDamageShieldAndDoT(buffEntry);
            }
            _actEvent.ProcessLogEntry(buffEntry);
            return true;
        }

        /// <summary>
        /// Classifies one pair by its status type, the last byte of the flag word. For example
        /// "00000004" gives type 4, a heal. It fills in swing type, amount and the crit,
        /// direct-hit, block and parry flags. Returns false for types listed as not relevant or
        /// unknown. Buff and threat types return right after the swing type is set, so no amount is
        /// parsed for them.
        /// </summary>
        private bool ProcessSubEntry(LogEntry entry, string data1, string data2)
        {
            byte statusType = Convert.ToByte(data1.Substring(6, 2), 16);
            switch (statusType)
            {
                // Damage
                case 1:
                case 2:
                case 3:
                    entry.swingtype = SwingTypeEnum.Ability;
                    break;
                // Healing
                case 4:
                    entry.swingtype = SwingTypeEnum.Healing;
                    break;
                // Block
                case 5:
                    entry.swingtype = SwingTypeEnum.Ability;
                    entry.IsBlocked = true;
                    break;
                // Parry
                case 6:
                    entry.swingtype = SwingTypeEnum.Ability;
                    entry.IsParry = true;
                    break;
                // Type 8 leaves the swing type as it was, and further down its amount becomes the
                // no-damage marker.
                case 8:
                    break;
                // Power loss
                case 10:
                    entry.swingtype = SwingTypeEnum.PowerDrain;
                    break;
                // Power gain
                case 11:
                    entry.swingtype = SwingTypeEnum.PowerHealing;
                    break;
                // TP gain
                case 13:
                    entry.swingtype = SwingTypeEnum.TPHeal;
                    break;
                // Status effects
                case 14:
                case 15:
                    entry.swingtype = SwingTypeEnum.Buff;
                    return true;
                // Threat
                case 24:
                case 25:
                    entry.swingtype = SwingTypeEnum.Threat;
                    return true;
                // Type 52 is a buff but still leaves through break; the amount block below skips
                // buffs, so the result is the same as types 14 and 15.
                case 52:
                    entry.swingtype = SwingTypeEnum.Buff;
                    break;
                // Not relevant
                case 7:
                case 9:
                case 16:
                case 17:
                case 18:
                case 20:
                case 26:
                case 27:
                case 28:
                case 29:
                case 32:
                case 33:
                case 34:
                case 35:
                case 40:
                case 43:
                case 49:
                case 50:
                case 51:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                case 58:
                case 59:
                case 60:
                case 61:
                case 62:
                case 64:
                case 68:
                case 70:
                case 71:
                case 72:
                case 73:
                case 75:
                case 76:
                    return false;
                default: // default should not happen.
                    // Unknown types are only traced when debugging is on; they are rejected either
                    // way.
                    if (_settings.ShowDebug)
                    {
                        Trace.WriteLine("WARNING: ["
                                       + entry.Timestamp.ToString("hh:mm:ss.fff")
                                       + "] Unknown Effect Type ["
                                       + Convert.ToString(statusType, 16)
                                       + "]. "
                                       + entry.Logline, "FFXIV_ACT_Plugin");
                    }
                    return false;
            }

            // Damage/Healing Amount is here
            if (entry.swingtype != SwingTypeEnum.Buff && entry.swingtype != SwingTypeEnum.Dispel)
            {
                // The amount is the first four hex digits. When bit 0x4 of digit 4 is set, digits
                // 6–7 add a multiple of 65536. For "86A04001", 0x86A0 = 34464, plus 0x01 × 65536,
                // gives 100000.
                entry.amount = Convert.ToInt32(data2.Substring(0, 4), 16);
                if ((Convert.ToInt32(data2.Substring(4, 1), 16) & 0x4) == 0x4)
                {
                    entry.amount += (Convert.ToInt32(data2.Substring(6, 2), 16) * 65536);
                }

                // Flag bits: 0x1=Crit!, 0x2=Direct Hit!
                if (entry.swingtype == SwingTypeEnum.Ability || entry.swingtype == SwingTypeEnum.Healing)
                {
                    char ch = ' ';
                    if (entry.swingtype == SwingTypeEnum.Ability)
                    {
                        // For damage, digit 2 of the flag word is the element, digit 3 the damage
                        // type, and digit 5 the crit and direct-hit flag. For heals the flag is
                        // digit 3.
                        entry.ElementTypeEnum = (ElementType)Convert.ToInt32(data1.Substring(2, 1), 16);
                        entry.DamageTypeEnum = (DamageType)Convert.ToInt32(data1.Substring(3, 1), 16);
                        ch = data1[5];
                    }
                    else if (entry.swingtype == SwingTypeEnum.Healing)
                    {
                        ch = data1[3];
                    }
                    // '1' marks a crit, '2' a direct hit and '3' both. '0' is plain, and any other
                    // character is traced when debugging.
                    if (ch == '1')
                    {
                        entry.IsCritical = true;
                    }
                    else if (ch == '2')
                    {
                        entry.IsDirectHit = true;
                    }
                    else if (ch == '3')
                    {
                        entry.IsCritical = true;
                        entry.IsDirectHit = true;
                    }
                    else if (ch != '0' && _settings.ShowDebug)
                    {
                        Trace.WriteLine("[" + entry.Timestamp.ToString("hh:mm:ss") + "] Skill [" + entry.skillname + "] has an unknown Damage Multiplier Type ID [" + ch.ToString() + "].", "FFXIV_ACT_Plugin");
                    }
                }

                if (_settings.ShowDebug)
                {
                    if (!Enum.IsDefined(typeof(DamageType), (int)entry.DamageTypeEnum))
                    {
                        Trace.WriteLine("[" + entry.Timestamp.ToString("hh:mm:ss") + "] Skill [" + entry.skillname + "] has an unknown Damage Type ID [" + ((int)entry.DamageTypeEnum).ToString() + "].", "FFXIV_ACT_Plugin");
                    }
                    if (!Enum.IsDefined(typeof(ElementType), (int)entry.ElementTypeEnum))
                    {
                        Trace.WriteLine("[" + entry.Timestamp.ToString("hh:mm:ss") + "] Skill [" + entry.skillname + "] has an unknown Element Type ID [" + ((int)entry.ElementTypeEnum).ToString() + "].", "FFXIV_ACT_Plugin");
                    }
                }
                // A non-zero top byte is read as a signed value, so "05" gives 5 and "FF" gives
                // −1. ProcessAbilityData uses a positive amount2 to pick combo potency.
                if (data1[0] != '0' || data1[1] != '0')
                {
                    sbyte SByte = Convert.ToSByte(data1.Substring(0, 2), 16);
                    entry.amount2 = SByte;
                }
                // A type-1 hit of zero becomes a miss.
                if (statusType == 1)
                {
                    if (entry.amount == 0)
                    {
                        entry.amount = ACTWrapper.Dnum_Miss;
                    }
                }
                else if (statusType == 53 || statusType == 2)
                {
                    // The skill named "provoke" becomes a fully resisted threat entry; any other
                    // skill becomes a no-damage result.
                    if (entry.skillname == "provoke")
                    {
                        entry.swingtype = SwingTypeEnum.Threat;
                        entry.DamageType = "Full Resist";
                        entry.amount = ACTWrapper.Dnum_Miss;
                    }
                    else
                    {
                        entry.amount = ACTWrapper.Dnum_NoDamage;
                    }
                }
                else if (statusType == 8)
                {
                    entry.amount = ACTWrapper.Dnum_NoDamage;
                }
            }
            return true;
        }

        /// <summary>
        /// Names an effect that came from a buff by finding proc buffs in history at this time for
        /// this actor and target, filtered to damage or heal procs by bDamage. It returns the
        /// buff's skill name, fills Potency when potency parsing is on, and returns "unknown" when
        /// nothing matches.
        /// </summary>
        private string GetProcSkillName(LogEntry entry, bool bDamage, bool bTarget, long damageAmount)
        {
            string log;
            IList<BuffEntry> buffEntries = _buffHistory.GetProcBuffsByIDs(entry.Timestamp, entry.ActorID, entry.TargetID, bDamage);
            // For damage on the target side, buffs whose target is this entry's target are
            // excluded.
            if (bDamage & bTarget) // when Damage Shield proc, Target is Mob only, exclude the Buffs for the Target itself
            {
                buffEntries = buffEntries.Where(x => x.TargetID != entry.TargetID).ToList();
            }

            // A single candidate is taken without further checks; its proc definition feeds the
            // potency calculation.
            if (buffEntries.Count == 1)
            {
                if (_settings.ParsePotency)
                {
                    entry.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect((decimal)buffEntries[0].Potency, entry.Actor, entry.Target,
                        buffEntries[0].skillname, buffEntries[0].skill, buffEntries[0].buff.proc, entry.Timestamp, 0, entry.swingtype, entry.ZoneID, out log);
                }

                return buffEntries[0].skillname;
            }

            if (buffEntries.Count > 1)
            {
                if (!bDamage) // for "heal" from Absorb only
                {
                    // For heals, candidates are tried from the highest proc percent down. A
                    // positive percent must turn the parent amount into exactly this heal: with a
                    // parent of 1000 and buffs of 30 and 10 percent, a heal of 100 skips 300 and
                    // matches 100. The first candidate with a percent of zero or less is taken as
                    // is.
                    foreach (BuffEntry buff in buffEntries.OrderByDescending(x => x.buff.proc.percent))
                    {
                        int ratio = buff.buff.proc.percent;
                        if (ratio > 0)
                        {
                            if ((damageAmount * ratio / 100) != entry.amount)
                            {
                                continue;
                            }
                            if (_settings.ParsePotency)
                            {
                                entry.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect((decimal)buff.Potency, entry.Actor, entry.Target,
                                buff.skillname, buff.skill, buff.buff.proc, entry.Timestamp, 0, entry.swingtype, entry.ZoneID, out log);
                            }

                            return buff.skillname;
                        }
                        if (_settings.ParsePotency)
                        {
                            entry.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect((decimal)buff.Potency, entry.Actor, entry.Target,
                                buff.skillname, buff.skill, buff.buff.proc, entry.Timestamp, 0, entry.swingtype, entry.ZoneID, out log);
                        }
                        return buff.skillname;
                    }
                }
                // Damage with several candidates, or heals that match none, falls back to the
                // first candidate after a debug warning.
                if (_settings.ShowDebug)
                {
                    Trace.WriteLine("WARNING: ["
                                    + entry.Timestamp.ToString("hh:mm:ss.fff")
                                    + "] too many proc buffs. "
                                    + entry.Logline, "FFXIV_ACT_Plugin");
                }
                if (_settings.ParsePotency)
                {
                    entry.Potency = (int)_combatantHistory.CalculatePotencyBuffEffect((decimal)buffEntries[0].Potency, entry.Actor, entry.Target,
                        buffEntries[0].skillname, buffEntries[0].skill, buffEntries[0].buff.proc, entry.Timestamp, 0, entry.swingtype, entry.ZoneID, out log);
                }
                return buffEntries[0].skillname;
            }
            // With no candidates at all, the entry is named "unknown" and Potency is left
            // untouched.
            if (_settings.ShowDebug)
            {
                Trace.WriteLine("WARNING: ["
                                + entry.Timestamp.ToString("hh:mm:ss.fff")
                                + "] Cannot find Proc Buff. "
                                + entry.Logline, "FFXIV_ACT_Plugin");
            }
            return "unknown";
        }
    }
}
