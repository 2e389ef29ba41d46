/*
 * Turns parsed combat log entries into Advanced Combat Tracker swings. ProcessLogEntry fills in
 * missing names, optionally traces entries that still lack one, and hands them to LogCombatAction.
 * That method drops entries that don't belong in a parse, works out display names for attacker and
 * victim (folding pets into owners), builds the damage value and damage type, and attaches tags
 * before passing the swing to ACTWrapper. Parse options are cached in fields that are updated by
 * the settings manager's ParseSettingsChanged event, which the constructor subscribes to and
 * Dispose unsubscribes from.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Abilities;

namespace FFXIV_ACT_Plugin.Parse
{
    public class ACT_Event : IACTEvent, IDisposable
    {
        private readonly ICombatantHistory _combatantHistory;
        private readonly IResourceData _resourceData;
        private readonly ISettingsManager _settingsManager;

        /// <summary>
        /// These three flags stay false until the first ParseSettingsChanged event arrives, because
        /// the constructor does not read current settings.
        /// </summary>
        private bool _disableCombinePets;
        private bool _parsePotency;
        private bool _showDebug;

        public ACT_Event(ISettingsManager settingsManager, ICombatantHistory combatantHistory, IResourceData resourceData)
        {
            _settingsManager = settingsManager;
            _settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
            _combatantHistory = combatantHistory;
            _resourceData = resourceData;
        }

        /// <summary>
        /// Copies the parse options into fields so the per-entry path reads plain booleans instead
        /// of querying the settings manager.
        /// </summary>
        public void OnParseSettingsChanged(
            object sender,
            ParseSettings settings)
        {
            _disableCombinePets = settings.DisableCombinePets;
            _parsePotency = settings.ParsePotency;
            _showDebug = settings.ShowDebug;
        }

        /// <summary>
        /// Each empty or null actor, target or skill name becomes "unknown" before logging, so
        /// later string comparisons and proper-casing never see null.
        /// </summary>
        public void ProcessLogEntry(LogEntry entry)
        {
            if (string.IsNullOrEmpty(entry.actor))
            {
                entry.actor = "unknown";
            }
            if (string.IsNullOrEmpty(entry.target))
            {
                entry.target = "unknown";
            }
            if (string.IsNullOrEmpty(entry.skillname))
            {
                entry.skillname = "unknown";
            }
            // The trace fires only for damage, heal, drain and threat style swing types that ended
            // up with an "unknown" name; buffs, debuffs and DoT/HoT entries are never traced here.
            if (_showDebug)
            {
                if (entry.actor == "unknown" || entry.target == "unknown" || entry.skillname == "unknown")
                {
                    if (entry.swingtype == SwingTypeEnum.Autoattack ||
                        entry.swingtype == SwingTypeEnum.Ability ||
                        entry.swingtype == SwingTypeEnum.Healing ||
                        entry.swingtype == SwingTypeEnum.Dispel ||
                        entry.swingtype == SwingTypeEnum.PowerDrain ||
                        entry.swingtype == SwingTypeEnum.PowerHealing ||
                        entry.swingtype == SwingTypeEnum.Threat ||
                        entry.swingtype == SwingTypeEnum.TPDrain ||
                        entry.swingtype == SwingTypeEnum.TPHeal)
                    {
                        Trace.WriteLine("unknown: " + entry.Timestamp.ToString("HH:mm:ss.fff") + " " + entry.actor + " " + entry.target + " " + entry.amount.ToString() + " " + entry.amount2.ToString() + " " + entry.skillname, "FFXIV_ACT_Plugin");
                    }
                }
            }
            LogCombatAction(entry);
        }

        /// <summary>
        /// Filters the entry, then builds and submits one MasterSwing. Each early return discards
        /// the entry entirely, so nothing reaches ACT for it.
        /// </summary>
        private void LogCombatAction(LogEntry entry)
        {
            // Deaths and heal, buff, dispel or HoT swings are only kept while ACT is already in
            // combat, so they can neither start nor stand outside an encounter.
            if ((Dnum) entry.amount == ACTWrapper.Dnum_Death || 
                new List<SwingTypeEnum>
                    {
                        SwingTypeEnum.Healing,
                        SwingTypeEnum.PowerHealing,
                        SwingTypeEnum.Buff,
                        SwingTypeEnum.Dispel,
                        SwingTypeEnum.HoT
                    }.Contains(entry.swingtype))
            {
                if (!ACTWrapper.InCombat)
                {
                    return;
                }
            }
            if (entry.skill != null && entry.skill.jobname == "ignore")
            {
                return;
            }
            // Outside combat, buff entries with these specific buff IDs are dropped; other buff
            // IDs continue.
            if (!ACTWrapper.InCombat && entry is BuffEntry)
            {
                if (new List<uint>
                    {
                        50,
                        147,
                        146,
                        151
                    }.Contains((entry as BuffEntry).BuffID))
                {
                    return;
                }
            }
            if (!_combatantHistory.CheckParseFilter(entry))
            {
                return;
            }
            // Clearing Actor as well as renaming it makes the owner lookup below skip this entry,
            // so all limit breaks share one "Limit Break" attacker.
            if (entry.skill != null && entry.skill.jobname == "limit break")
            {
                entry.Actor = null;
                entry.actor = "Limit Break";
            }
            // For redirected skill IDs the skill name becomes the attacker. Actor is cleared for
            // the same reason as above.
            if (_resourceData.AbilityResource.SkillIDRedirectList.Contains(entry.SkillID))
            {
                entry.Actor = null;
                entry.actor = entry.skillname;
            }
            string attacker = entry.actor;
            string victim = entry.target;
            // An owned attacker either takes the owner's name, when pet combining is on and its
            // name is in the pet list, or keeps its own name with the owner appended, e.g. "Pet
            // (Owner)". Owners with no name leave the attacker unchanged.
            if (entry.Actor != null && entry.Actor.owner_id > 0)
            {
                Combatant actorOwner = _combatantHistory.GetCombatant(entry.Actor.owner_id);
                if (actorOwner != null && !string.IsNullOrEmpty(actorOwner.name))
                {
                    if (!_disableCombinePets && _resourceData.NameResource.PetNames.Contains(entry.Actor.name))
                    {
                        attacker = actorOwner.name;
                    }
                    else
                    {
                        attacker = attacker + " (" + actorOwner.name + ")";
                    }
                }
            }
            if (entry.Target != null && entry.Target.owner_id > 0)
            {
                Combatant targetOwner = _combatantHistory.GetCombatant(entry.Target.owner_id);
                if (targetOwner != null && !string.IsNullOrEmpty(targetOwner.name))
                {
                    // When pets are combined, the death of an owned combatant whose lower-cased
                    // name is in the turret list is not recorded at all.
                    if (!_disableCombinePets && (Dnum) entry.amount == ACTWrapper.Dnum_Death && _resourceData.NameResource.TurretNames.Contains(entry.Target.name.ToLower()))
                    {
                        return;
                    }
                    if (!_disableCombinePets && _resourceData.NameResource.PetNames.Contains(entry.Target.name))
                    {
                        victim = targetOwner.name;
                    }
                    else
                    {
                        victim = victim + " (" + targetOwner.name + ")";
                    }
                }
            }
            // The limit break and redirect branches may assign null, so the names are normalised
            // again here.
            attacker = attacker ?? "";
            if (string.IsNullOrEmpty(attacker))
            {
                attacker = "unknown";
            }
            victim = victim ?? "";
            if (string.IsNullOrEmpty(victim))
            {
                victim = "unknown";
            }
            // The comparison uses the already suffixed name, so an owned combatant shown as "Name
            // (Owner)" never matches the current player and is proper-cased instead.
            if (attacker == _combatantHistory.GetCurrentPlayerName(entry.IsImport) || attacker == _resourceData.NameResource.You)
            {
                attacker = ACTWrapper.CharName;
            }
            else
            {
                attacker = StringHelper.ToProperCase(attacker);
            }
            if (victim == _combatantHistory.GetCurrentPlayerName(entry.IsImport) || victim == _resourceData.NameResource.You)
            {
                victim = ACTWrapper.CharName;
            }
            else
            {
                victim = StringHelper.ToProperCase(victim);
            }
            // The sentinel amounts are mapped back to ACT's shared Dnum instances so later
            // comparisons against them, such as the dispel check, still match. Every other amount
            // becomes a new numeric Dnum.
            Dnum damage =
                (Dnum) entry.amount == ACTWrapper.Dnum_Miss ? ACTWrapper.Dnum_Miss :
                (Dnum) entry.amount == ACTWrapper.Dnum_NoDamage ? ACTWrapper.Dnum_NoDamage :
                (Dnum) entry.amount == ACTWrapper.Dnum_Unknown ? ACTWrapper.Dnum_Unknown :
                (Dnum) entry.amount == ACTWrapper.Dnum_Death ? ACTWrapper.Dnum_Death :
                (Dnum) entry.amount == ACTWrapper.Dnum_ThreatPosition ? ACTWrapper.Dnum_ThreatPosition :
                new Dnum(entry.amount);
            // A successful dispel with a named debuff is recorded as the value 1 labelled with
            // that debuff name.
            if (entry.swingtype == SwingTypeEnum.Dispel && !string.IsNullOrEmpty(entry.DispelledDebuff) && damage != ACTWrapper.Dnum_Miss)
            {
                damage = new Dnum(1, StringHelper.ToProperCase(entry.DispelledDebuff));
            }
            if (entry.IsCancelled)
            {
                damage = ACTWrapper.Dnum_Unknown;
            }
            // The potency option runs after the cancel check and tests the original amount. A
            // cancelled entry with a positive amount therefore ends up with its potency, or
            // Unknown when potency is zero.
            if (_parsePotency && entry.amount > 0)
            {
                if (entry.Potency > 0)
                {
                    damage = new Dnum(entry.Potency);
                }
                else
                {
                    damage = ACTWrapper.Dnum_Unknown;
                }
            }
            string damagetype = entry.DamageType ?? "";
            // An explicit DamageType string wins. Otherwise the enum name is used, with the
            // element appended in parentheses unless it is None or Unaspected, giving "DamageName
            // (ElementName)".
            if (damagetype == "" && entry.DamageTypeEnum != DamageType.None)
            {
                damagetype = Enum.GetName(typeof(DamageType), entry.DamageTypeEnum);
                if (entry.ElementTypeEnum != ElementType.None && entry.ElementTypeEnum != ElementType.Unaspected)
                {
                    damagetype = damagetype + " (" + Enum.GetName(typeof(ElementType), entry.ElementTypeEnum) + ")";
                }
            }
            // Damage shields are recorded as healing swings. The special text takes the first true
            // flag in the order parried, blocked, cancelled, interrupted. The time is rounded to
            // the nearest whole second: .499 rounds down to .000 and .500 rounds up to the next
            // second.
            MasterSwing attack = new MasterSwing((int) (entry.DamageType == "DamageShield" ? SwingTypeEnum.Healing : entry.swingtype), entry.IsCritical, entry.IsParry ? "Parried" : entry.IsBlocked ? "Blocked" : entry.IsCancelled ? "Cancelled" : entry.IsInterrupted ? "Interrupted" : "", damage, entry.Timestamp.Millisecond >= 500 ? entry.Timestamp.AddMilliseconds(1000 - entry.Timestamp.Millisecond) : entry.Timestamp.AddMilliseconds(0 - entry.Timestamp.Millisecond), entry.TimeInterval, StringHelper.ToProperCase(entry.skillname), attacker, damagetype ?? "", victim);
            if (entry.swingtype == SwingTypeEnum.Healing)
            {
                attack.Tags.Add("potency", entry.healPotencyMultiplier);
            }
            else
            {
                attack.Tags.Add("potency", entry.damagePotencyMultiplier);
            }
            if (entry.amount2 != 0)
            {
                // amount2 is stored as a fraction, e.g. 150 becomes 1.5. A zero amount2 adds no
                // tag.
                attack.Tags.Add("DmgAdjust", entry.amount2 / 100.0);
            }
            if (entry.Actor != null && !string.IsNullOrEmpty(entry.Actor.Job))
            {
                attack.Tags.Add("Job", entry.Actor.Job);
            }
            // Overheal is written with invariant culture so the tag text does not depend on the
            // machine's locale.
            if (entry.swingtype == SwingTypeEnum.Healing || entry.swingtype == SwingTypeEnum.HoT)
            {
                attack.Tags.Add("overheal", entry.overhealAmount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // amtlowbyte and critlowbyte come from the buff entry's bytes when they are above
            // zero. Otherwise they fall back to the DoT fields.
            if ((entry as BuffEntry)?.AmountByte > 0)
            {
                attack.Tags.Add("amtlowbyte", (entry as BuffEntry).AmountByte.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (entry.DoTAmtLowByte != null)
            {
                attack.Tags.Add("amtlowbyte", entry.DoTAmtLowByte.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (entry.DoTAmountBase != null)
            {
                attack.Tags.Add("dotbase", entry.DoTAmountBase.Value);
            }
            // dotPotency and dotCritBuffs are only added on the DoT fallback branch, so a buff
            // entry with a positive CritByte never carries them.
            if ((entry as BuffEntry)?.CritByte > 0)
            {
                attack.Tags.Add("critlowbyte", (entry as BuffEntry).CritByte.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (entry.DoTCritLowByte != null)
            {
                attack.Tags.Add("critlowbyte", entry.DoTCritLowByte.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                attack.Tags.Add("dotPotency", entry.Potency.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (entry.DoTCritBuffs != null)
                {
                    // The crit buff multiplier is fixed to three decimals, e.g. 1.2 becomes
                    // "1.200".
                    attack.Tags.Add("dotCritBuffs", entry.DoTCritBuffs.Value.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            // IDs are written as uppercase hex padded to at least four digits, e.g. 26 becomes
            // "001A". A zero ID adds no tag.
            if (entry.ActorID > 0)
            {
                attack.Tags.Add("ActorID", entry.ActorID.ToString("X4"));
            }
            if (entry.TargetID > 0)
            {
                attack.Tags.Add("TargetID", entry.TargetID.ToString("X4"));
            }
            if (entry.SkillID > 0)
            {
                attack.Tags.Add("SkillID", entry.SkillID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (entry is BuffEntry && (entry as BuffEntry).BuffID > 0)
            {
                attack.Tags.Add("BuffID", (entry as BuffEntry).BuffID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (entry is BuffEntry)
            {
                if (entry.swingtype == SwingTypeEnum.Buff || entry.swingtype == SwingTypeEnum.Debuff)
                {
                    // A duration of 9999 is recorded as 0. Only buff and debuff swings of a
                    // BuffEntry get this tag.
                    attack.Tags.Add("BuffDuration", (entry as BuffEntry).Duration == 9999 ? 0 : (entry as BuffEntry).Duration);
                }
            }
            if (entry.IsDirectHit)
            {
                attack.Tags.Add("DirectHit", "True");
            }
            if (_showDebug)
            {
                // BuffEffects is only tagged when debug output is enabled.
                attack.Tags.Add("BuffEffects", entry.effects ?? "");
            }
            // ExtraBytes is split into three two-character pieces, so it must hold at least six
            // characters or Substring throws ArgumentOutOfRangeException.
            if (!string.IsNullOrWhiteSpace((entry as BuffEntry)?.ExtraBytes))
            {
                attack.Tags.Add("BuffByte1", ((BuffEntry)(object)entry).ExtraBytes.Substring(0, 2));
                attack.Tags.Add("BuffByte2", ((BuffEntry)(object)entry).ExtraBytes.Substring(2, 2));
                attack.Tags.Add("BuffByte3", ((BuffEntry)(object)entry).ExtraBytes.Substring(4, 2));
            }
            // Offensive swing types go through SetEncounter, which can start or extend an
            // encounter, and are only added when it returns true. All other types are only added
            // if combat is already active, so they never open an encounter.
            if (entry.swingtype == SwingTypeEnum.Ability ||
                entry.swingtype == SwingTypeEnum.Autoattack ||
                entry.swingtype == SwingTypeEnum.Threat ||
                entry.swingtype == SwingTypeEnum.PowerDrain ||
                entry.swingtype == SwingTypeEnum.TPDrain)
            {
                if (ACTWrapper.SetEncounter(entry.Timestamp, attacker, victim))
                {
                    ACTWrapper.AddCombatAction(attack);
                }
            }
            else if (ACTWrapper.InCombat)
            {
                ACTWrapper.AddCombatAction(attack);
            }
        }
        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// The disposedValue flag makes repeated calls do nothing. Unsubscribing stops the settings
        /// manager from holding this instance and calling back into it after disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_settingsManager != null)
                    {
                        _settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                    }
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// There is no finalizer, so disposing is always true on this path and the event is always
        /// detached.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
