/*
 * Turns buff gain and loss log lines into BuffEntry records and keeps the buff history in step
 * with them. Process reads the split line and resolves the buff, target and actor from hex ID
 * fields, falling back to names from the line. For a gain it merges the line into a matching
 * existing buff, skips it, or adds it to the history and sends it to ACT; any other line type
 * removes the buff. ProcessBuffDamageShieldAndDoT later fills in shield amounts and DoT or ground
 * state for an entry. Both methods read _settings, so the settings event must have fired before
 * either is called.
 */
using FFXIV_ACT_Plugin.Common;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using Advanced_Combat_Tracker;

using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Abilities;

namespace FFXIV_ACT_Plugin.Parse
{
    /// <summary>
    /// バフメッセージ分析クラス
    /// </summary>
    public class LogParseBuff
    {
        /// <summary>
        /// Replaced each time the settings manager raises ParseSettingsChanged; it stays null until
        /// the first event.
        /// </summary>
        private ParseSettings _settings;
        private readonly ICombatantHistory _combatantHistory;
        private readonly IBuffHistory _buffHistory;
        private readonly ISkillHistory _skillHistory;
        private readonly IDoTSimulator _dotSimulator;
        private readonly IACTEvent _actEvent;
        private readonly IResourceData _resourceData;

        public LogParseBuff(ISettingsManager settingsManager, ICombatantHistory combatantHistory, IBuffHistory buffHistory, ISkillHistory skillHistory, IDoTSimulator dotSimulator, IACTEvent actEvent, IResourceData resourceData)
        {
            // Subscribing here means later settings changes take effect without rebuilding this
            // object.
            settingsManager.ParseSettingsChanged += ChangeSettings;
            _combatantHistory = combatantHistory;
            _buffHistory = buffHistory;
            _skillHistory = skillHistory;
            _dotSimulator = dotSimulator;
            _actEvent = actEvent;
            _resourceData = resourceData;
        }

        void ChangeSettings(object sender, ParseSettings config)
        {
            this._settings = config;
        }

        public void Process(LogMessageType lineType, ref LogEntry originalEntry, string[] data)
        {
            var entry = new BuffEntry
            {
                // LogEntry
                Logline = originalEntry.Logline,
                Timestamp = originalEntry.Timestamp,
                TimeInterval = originalEntry.TimeInterval,
                IsImport = originalEntry.IsImport,
                ZoneID = originalEntry.ZoneID
            };

            // The caller's reference now points at the new BuffEntry, so the caller sees every
            // field set below, even when a later check returns early.
            originalEntry = entry; // This line must be right below of entry's initialization.

            entry.Source = BuffEntry.BuffSource.Memory;

            // Fields 2, 3 and 5 hold hexadecimal IDs (buff, actor, target), while 4 and 6 hold the
            // actor and target names; a malformed ID makes Convert throw.
            entry.BuffID = Convert.ToUInt32(data[2], 16);
            entry.buff = _resourceData.AbilityResource.GetBuffById(entry.BuffID);

            entry.TargetID = Convert.ToUInt32(data[5], 16);
            entry.Target = _combatantHistory.GetCombatant(entry.TargetID);
            if (entry.Target == null)
            {
                entry.target = data[6] ?? "";
            }

            entry.ActorID = Convert.ToUInt32(data[3], 16);
            // This actor ID value is treated the same as no actor.
            if (entry.ActorID == 0xE0000000)
            {
                entry.ActorID = 0;
            }
            // A self-targeted buff with no actor is credited to its target, so the actor lookup
            // below finds the wearer.
            if (entry.ActorID == 0 && entry.buff != null && entry.buff.targettype == TargetType.Self)
            {
                entry.ActorID = entry.TargetID;
            }
            entry.Actor = _combatantHistory.GetCombatant(entry.ActorID);
            if (entry.Actor == null)
            {
                entry.actor = _resourceData.NameResource.FixCombatantName(data[4]) ?? "";
            }

            entry.swingtype = SwingTypeEnum.Buff;

            if (entry.buff != null)
            {
                entry.skill = _resourceData.AbilityResource.GetAbilityByBuffId(entry.buff.id);

                if (entry.buff.effects.Any(x => x.isstacked))
                {
                    // The stack count in field 8 is hexadecimal and is read only when at least one
                    // of the buff's effects stacks.
                    entry.buffstacks = Convert.ToInt32(data[8], 16);
                }
            }

            entry.skillname = _resourceData.GetBuffNameByID(entry.BuffID).ToLower();

            // The amount stays unknown unless the damage shield step sets it.
            entry.amount = ACTWrapper.Dnum_Unknown;

            // Max HP fields are decimal and optional; the length checks let shorter lines through
            // without an index error.
            if (data.Length > 9 && !string.IsNullOrWhiteSpace(data[9]))
            {
                entry.TargetMaxHP = Convert.ToUInt32(data[9], CultureInfo.InvariantCulture);
            }

            if (data.Length > 10 && !string.IsNullOrWhiteSpace(data[10]))
            {
                entry.ActorMaxHP = Convert.ToUInt32(data[10], CultureInfo.InvariantCulture);
            }

            // Everything below, both the history update and the ACT event, runs only when
            // DisableNetworkScan is set; otherwise the entry keeps just the fields resolved above.
            if (!_settings.DisableNetworkScan) // バフ情報スキップオプション
            {
                return;
            }

            if (lineType == LogMessageType.BuffAdd)
            {
                double buffDurationLog;

                // A log duration such as "30.00" gives 30; zero, negative or unparsable values
                // fall back to the buff's resource duration and then to 9999.
                if (double.TryParse(data[7], NumberStyles.Any, CultureInfo.InvariantCulture, out buffDurationLog) && buffDurationLog > 0.0)
                {
                    // From Log
                    entry.Duration = buffDurationLog;
                }
                else if (entry.buff != null && entry.buff.duration > 0)
                {
                    entry.Duration = entry.buff.duration;
                }
                else
                {
                    entry.Duration = 9999;
                }

                // These are earlier entries of the same buff with the same actor and target that
                // the history matches at this timestamp.
                List<BuffEntry> matchedBuffs = _buffHistory.GetBuffForCombatant(entry.ActorID, entry.TargetID, entry.Timestamp, entry.BuffID, 2);

                // If buff has been applied by Poisoned Blade, log return buff first and next one for 2 times. attempting to update with later one, so it has to check whether return buff has ended (not updateable) or not (updateable).
                if (matchedBuffs.Any())
                {
                    // If buff duplicated and can't filter by id, avoid to update for first one
                    if (matchedBuffs.Count > 1)
                    {
                        // With two or more matches this line cannot tell which entry it belongs
                        // to, so it is only traced and nothing is added.
                        Trace.WriteLine("[" + matchedBuffs.Count + "] buffs for [" + entry.skillname + "] + from Actor [" + entry.actor + "]  on Target [" + entry.Target?.ToString() + "].", "FFXIV_ACT_Plugin");
                        return;
                    }

                    // This will help an issue from StS
                    if (matchedBuffs[0].Source != entry.Source)
                    {
                        // A single match from a different source is refreshed instead of adding a
                        // duplicate, and every path in this block returns.
                        if (matchedBuffs[0].BuffEnded != DateTime.MinValue)
                        {
                            // maybe end with AOE Damage, reappears
                            matchedBuffs[0].BuffEnded = DateTime.MinValue;
                            return;
                        }
                        else if (buffDurationLog > 0.0)
                        {
                            // If TryParse failed, buffDurationLog is 0, so the old duration and
                            // timestamp are kept.
                            matchedBuffs[0].Duration = buffDurationLog;
                            matchedBuffs[0].Timestamp = entry.Timestamp;
                        }
                        return;
                    }
                }

                // Filter again, its DoT state is not available until polling starts

                if (entry.buff != null && entry.buff.proc != null &&
                    (entry.buff.proc.triggertype == TriggerType.OnGain ||
                     entry.buff.proc.triggertype == TriggerType.Polling ||
                     entry.buff.proc.triggertype == TriggerType.Ground))
                {
                    // Buffs whose proc fires on gain, by polling or on the ground are kept out of
                    // the history and the ACT event at this point.
                    return;
                }

                // An untracked entry for the same IDs and time means this gain is already covered,
                // so it is dropped.
                if (_buffHistory.HasUntrackedEntry(entry.ActorID, entry.TargetID, entry.BuffID, entry.Timestamp))
                {
                    return;
                }

                // The entry is added to the history before ACT gets it, so the history already
                // holds it when the event is processed.
                _buffHistory.AddBuffWithIDs(entry);

                // Changed because buff remove debug message doesn't properly work with every motions without ids.
                _actEvent.ProcessLogEntry(entry);
            }
            else
            {
                // Any line type other than BuffAdd is handled as a removal by actor, target and
                // buff ID at this timestamp.
                _buffHistory.RemoveBuffWithIDs(entry.ActorID, entry.TargetID, entry.BuffID, entry.Timestamp);
            }
        }

        /// <summary>
        /// Sets a shield amount and DamageType from the buff ID, using max HP, a potency estimate
        /// or the heal that created the shield, then prepares DoT or ground tracking. The DoT part
        /// runs even when damage shields are disabled.
        /// </summary>
        public void ProcessBuffDamageShieldAndDoT(BuffEntry entry)
        {
            if (!_settings.DisableDamageShield)
            {
                if (entry.buff != null && entry.buff.damageshield)
                {
                    if (entry.buff.id == 151) // Aegis Boon
                    {
                        if (entry.Actor != null && entry.Target != null)
                        {
                            // Integer math truncates: a line max HP of 12345 gives 12345 * 10 /
                            // 100 = 1234. A zero value from the line falls back to the combatant's
                            // max_hp.
                            entry.amount = (entry.TargetMaxHP > 0 ? entry.TargetMaxHP : entry.Target.max_hp) * 10 / 100;
                        }
                        entry.DamageType = "DamageShield";
                    }
                    else if (entry.buff.id == 726 || entry.buff.id == 727 || entry.buff.id == 1457 || entry.buff.id == 1936 || entry.buff.id == 1178)
                    {
                        int rate;
                        // The shield is a percentage of the actor's max HP, for example buff 1457
                        // with 40000 HP gives 40000 * 12 / 100 = 4800; IDs without their own case
                        // use 10.
                        switch (entry.buff.id)
                        {
                            case 1457:
                                rate = 12;
                                break;
                            case 1936:
                                rate = 20;
                                break;
                            case 1178:
                                rate = 25;
                                break;
                            default:
                                rate = 10;
                                break;
                        }
                        if (entry.Actor != null)
                        {
                            entry.amount = (entry.ActorMaxHP > 0 ? entry.ActorMaxHP : entry.Actor.max_hp) * rate / 100;
                        }
                        entry.DamageType = "DamageShield";
                    }
                    else if (entry.buff.id == 1218) // Vigilance
                    {
                        if (entry.Actor != null)
                        {
                            // The amount is the actor's base potency scaled by the buff effect
                            // computed for a potency of 500, rounded to the nearest whole number;
                            // the effects found are written to entry.effects.
                            var buffMaxAmount = entry.Actor.GetBasePotency(true);
                            var buffEffectiveness = _combatantHistory.CalculatePotencyBuffEffect(500M, entry.Actor, entry.Target, entry.buff.name + " (*)", null, entry.buff.proc, entry.Timestamp, 0, SwingTypeEnum.Healing, entry.ZoneID, out entry.effects);
                            entry.amount = (long)Math.Round(buffMaxAmount * buffEffectiveness);
                        }
                        entry.DamageType = "DamageShield";
                    }
                    else
                    {
                        // Other shields take their size from a recent heal by the same actor on
                        // the same target. Checks run in order, so a matching heal skill ID wins
                        // over the buff ID.
                        LogEntry healEntry = _skillHistory.GetHealEntryForDamageShield(entry.TargetID, entry.ActorID);
                        if (healEntry != null)
                        {
                            if (healEntry.skill != null && healEntry.SkillID == 0xB9)
                            {
                                // new decimal(125, 0, 0, false, 2) is 1.25, so an 8000 heal gives
                                // a 10000 shield; the cast to int drops any fraction.
                                entry.amount = (int)((decimal)healEntry.amount * new decimal(125, 0, 0, false, 2));
                            }
                            else if (healEntry.skill != null && healEntry.SkillID == 0xBA)
                            {
                                entry.amount = (int)((decimal)healEntry.amount * new decimal(125, 0, 0, false, 2));
                            }
                            else if (entry.buff.id == 0x345)
                            {
                                entry.amount = (int)((decimal)healEntry.amount * new decimal(125, 0, 0, false, 2));
                            }
                            else if (entry.buff.id == 0x761)
                            {
                                // The scale here is 2.0, so an 8000 heal gives 16000.
                                entry.amount = (int)((decimal)healEntry.amount * new decimal(20, 0, 0, false, 1));
                            }
                            else if (entry.buff.id == 0x781)
                            {
                                // The scale here is 2.5, so an 8000 heal gives 20000.
                                entry.amount = (int)((decimal)healEntry.amount * new decimal(25, 0, 0, false, 1));
                            }
                            else if (entry.buff.id == 0x758)
                            {
                                entry.amount = (int)((decimal)healEntry.amount * new decimal(125, 0, 0, false, 2));
                            }
                            else
                            {
                                entry.amount = healEntry.amount;
                            }

                            entry.DamageType = "DamageShield";
                            // Marks the heal as already used to size a shield.
                            healEntry.IsDamageShieldApplied = true;
                        }
                    }
                }
            }
            if (entry.buff != null && entry.buff.proc != null)
            {
                // Polling and on-gain procs are handed to the DoT simulator, which prepares the
                // entry for its ticks.
                if (entry.buff.proc.triggertype == TriggerType.Polling || entry.buff.proc.triggertype == TriggerType.OnGain)
                {
                    _dotSimulator.PrepareDoTBuff(entry);
                }
                else if (entry.buff.proc.triggertype == TriggerType.Ground)
                {
                    // A ground effect takes its amount from AmountByte when set and gets a fresh,
                    // empty tick list for the ticks that follow.
                    if (entry.AmountByte.HasValue)
                    {
                        entry.GroundAmount = entry.AmountByte.GetValueOrDefault();
                    }
                    entry.GroundTicks = new List<LogEntry>();
                }
            }
        }
    }
}
