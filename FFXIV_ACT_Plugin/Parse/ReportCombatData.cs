/*
 * Turns parsed combat events into ACT combat actions. Each public Add method runs inside a named
 * benchmark measurement and drops the event if CheckParseFilter rejects its source and target;
 * several also require ACT to be in combat. It then resolves display names through
 * GetCombatantName, builds a tag dictionary and hands everything to AddCombatAction, which records
 * the action only if the wrapper's SetEncounter accepts it. AddActionEntry and AddStatusEffect
 * instead call the wrapper directly while in combat. All combatant lookups read the
 * EnvironmentState passed in, so the results reflect that state at the moment of the call.
 */
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Resource;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
    public class ReportCombatData : IReportCombatData
    {
        private readonly ISettingsMediator _settingsMediator;
        private readonly IActWrapper _actWrapper;
        private readonly INameResource _nameResource;
        private readonly IBenchmarkRepository _benchmarkRepository;

        public ReportCombatData(ISettingsMediator settingsMediator, IActWrapper actWrapper, INameResource nameResource, IBenchmarkRepository benchmarkRepository)
        {
            _actWrapper = actWrapper;
            _nameResource = nameResource;
            _settingsMediator = settingsMediator;
            _benchmarkRepository = benchmarkRepository;
        }

        /// <summary>
        /// Records a direct damage hit or an auto-attack. There is no InCombat check here, so
        /// whether the action is recorded rests on SetEncounter in AddCombatAction.
        /// </summary>
        public void AddDamageEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, DamageEffectEntry entry)
        {
            _benchmarkRepository.Measure("ParseAddDamageEntry", () =>
            {
                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                // The source may be missing from Combatants; in that case it gets no Job tag.
                CombatantState source = null;
                state.Combatants.TryGetValue(sourceId, out source);

                string sourceTag = null;
                if (source != null)
                {
                    sourceTag = source.Job.ToString();
                }

                // A Limit Break override replaces the job tag with the literal "Limit Break", and
                // it also replaces the attacker name below.
                if (entry.SourceNameOverride == "Limit Break")
                {
                    sourceTag = entry.SourceNameOverride;
                }

                // An override name takes precedence over the name looked up for the source id.
                string atkr = entry.SourceNameOverride ?? GetCombatantName(state, sourceId);
                string tank = GetCombatantName(state, targetId);
                long damage = entry.Amount;

                // A miss is sent with the wrapper's Miss value in place of the amount.
                if (entry.EntryType == EffectEntryType.Miss)
                {
                    damage = _actWrapper.Miss;
                }

                // The damage-type column is built from the enum names as "<DamageType>
                // (<ElementType>)"; Unaspected and None add no suffix.
                SwingType attackType = !entry.IsAutoAttack ? SwingType.Damage : SwingType.Autoattack;
                string swingType = Enum.GetName(typeof(DamageType), entry.DamageType);
                if (entry.ElementType != ElementType.Unaspected && entry.ElementType != ElementType.None) // Element Type
                {
                    swingType += " (" + Enum.GetName(typeof(ElementType), entry.ElementType) + ")";
                }

                // The rates are fractions turned into percent text with two decimals under
                // invariant culture, so 0.2534 becomes "25.34". Ids print as uppercase hex padded
                // to four digits, so 0x1A gives "001A". A job of "Adv" and a missing source both
                // give an empty Job tag.
                Dictionary<string, object> tags = new Dictionary<string, object>
                {
                    { "potency", entry.AppliedPotencyMultiplier },
                    { "StatusEffects", entry.AppliedStatusEffects ?? "" },
                    { "CritRate", (entry.SourceCritRate * 100).ToString("0.00", CultureInfo.InvariantCulture) },
                    { "DHRate", (entry.SourceDirectHitRate * 100).ToString("0.00", CultureInfo.InvariantCulture) },
                    { "Job", sourceTag == "Adv" ? "" : sourceTag ?? "" },
                    { "SourceId", string.Format("{0:X4}", sourceId) },
                    { "TargetId", string.Format("{0:X4}", targetId) },
                    { "CritEffects", entry.AppliedCritStatusList ?? "" },
                    { "DHEffects", entry.AppliedDhStatusList ?? "" },
                };
                // DirectHit is added only when it is set; no "False" entry is ever written.
                if (entry.IsDh)
                {
                    tags.Add("DirectHit", "True");
                }
                // When a proc action name is present, it is used as the attack name instead of the
                // action name.
                AddCombatAction(
                    (int)attackType,
                    entry.IsCritical,
                    entry.SpecialDamage,
                    damage,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    entry.ProcActionName ?? entry.ActionName,
                    atkr,
                    swingType,
                    tank,
                    tags);
            });
        }

        /// <summary>
        /// Logs a named action with no damage under the Death swing type. It calls the wrapper
        /// directly, bypassing SetEncounter, so the action is recorded only while ACT is already in
        /// combat.
        /// </summary>
        public void AddActionEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, string actionName)
        {
            _benchmarkRepository.Measure("ParseAddActionEntry", () =>
            {
                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                string atkr = GetCombatantName(state, sourceId);
                string tank = GetCombatantName(state, targetId);

                if (_actWrapper.InCombat)
                {
                    _actWrapper.AddCombatAction(
                        (int)SwingType.Death,
                        false,
                        "",
                        _actWrapper.NoDamage,
                        timestamp,
                        _actWrapper.GlobalTimeSorter,
                        actionName,
                        atkr,
                        "",
                        tank,
                        null);
                }
            });
        }

        /// <summary>
        /// Records one DoT or HoT tick. HoTs need an active combat; DoTs go on to AddCombatAction,
        /// where SetEncounter decides.
        /// </summary>
        public void AddDoTEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, DoTEffectEntry entry, bool isHoT)
        {
            _benchmarkRepository.Measure("ParseAddDoTEntry", () =>
            {
                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                // HoTs outside combat are dropped, but only after the parse filter has run.
                if (isHoT && !_actWrapper.InCombat)
                {
                    return;
                }

                // The source lookup serves only the Job tag; unlike direct damage, no Limit Break
                // substitution happens here.
                CombatantState source = null;
                state.Combatants.TryGetValue(sourceId, out source);

                string sourceTag = null;

                if (source != null)
                {
                    sourceTag = source.Job.ToString();
                }

                string atkr = entry.SourceNameOverride ?? GetCombatantName(state, sourceId);
                string tank = GetCombatantName(state, targetId);
                long damage = entry.Amount;

                if (entry.EntryType == EffectEntryType.Miss)
                {
                    damage = _actWrapper.Miss;
                }

                SwingType attackType = !isHoT ? SwingType.DoT : SwingType.HoT;
                string swingType = Enum.GetName(typeof(DamageType), entry.DamageType);
                if (entry.ElementType != ElementType.Unaspected && entry.ElementType != ElementType.None) // Element Type
                {
                    swingType += " (" + Enum.GetName(typeof(ElementType), entry.ElementType) + ")";
                }
                // Carries the same tags as a direct hit, plus DoT data: dotbase, an empty
                // dotPotency, and AmountByte and CritByte as two-digit hex in BuffByte2 and
                // BuffByte3.
                Dictionary<string, object> tags = new Dictionary<string, object>
                {
                    { "potency", entry.AppliedPotencyMultiplier },
                    { "StatusEffects", entry.AppliedStatusEffects ?? "" },
                    { "CritRate", (entry.SourceCritRate * 100).ToString("0.00", CultureInfo.InvariantCulture) },
                    { "DHRate", (entry.SourceDirectHitRate * 100).ToString("0.00", CultureInfo.InvariantCulture) },
                    { "Job", sourceTag == "Adv" ? "" : sourceTag ?? "" },
                    { "SourceId", string.Format("{0:X4}", sourceId) },
                    { "TargetId", string.Format("{0:X4}", targetId) },
                    { "dotbase", entry.DoTBaseDamage },
                    { "dotPotency", "" },
                    { "CritEffects", entry.AppliedCritStatusList ?? "" },
                    { "DHEffects", entry.AppliedDhStatusList ?? "" },
                    { "BuffByte2", string.Format("{0:X2}", entry.AmountByte) },
                    { "BuffByte3", string.Format("{0:X2}", entry.CritByte) },
                };

                if (entry.IsDh)
                {
                    tags.Add("DirectHit", "True");
                }

                // Only HoTs get an overheal tag, which is written under invariant culture.
                if (isHoT)
                {
                    tags.Add("overheal", entry.OverHealAmount.ToString(CultureInfo.InvariantCulture));
                }
                AddCombatAction(
                    (int)attackType,
                    entry.IsCritical,
                    entry.SpecialDamage,
                    damage,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    entry.ProcActionName ?? entry.ActionName,
                    atkr,
                    swingType,
                    tank,
                    tags);
            });
        }

        /// <summary>
        /// Records a heal, and only while in combat; the combat check comes before the parse
        /// filter. Compared with damage, it writes no DirectHit or id tags, and the damage-type
        /// column is empty.
        /// </summary>
        public void AddHealEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, HealEffectEntry entry)
        {
            _benchmarkRepository.Measure("ParseAddHealEntry", () =>
            {
                if (!_actWrapper.InCombat)
                {
                    return;
                }

                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                CombatantState source = null;
                state.Combatants.TryGetValue(sourceId, out source);

                string sourceTag = null;

                if (source != null)
                {
                    sourceTag = source.Job.ToString();
                }
                // As with damage, a Limit Break override replaces the job tag.
                if (entry.SourceNameOverride == "Limit Break")
                {
                    sourceTag = entry.SourceNameOverride;
                }

                string atkr = entry.SourceNameOverride ?? GetCombatantName(state, sourceId);
                string tank = GetCombatantName(state, targetId);
                long damage = entry.Amount;

                if (entry.EntryType == EffectEntryType.Miss)
                {
                    damage = _actWrapper.Miss;
                }

                Dictionary<string, object> tags = new Dictionary<string, object>
                {
                    { "potency", entry.AppliedPotencyMultiplier },
                    { "StatusEffects", entry.AppliedStatusEffects ?? "" },
                    { "CritEffects", entry.AppliedCritStatusList ?? "" },
                    { "CritRate", (entry.SourceCritRate * 100).ToString("0.00", CultureInfo.InvariantCulture) },
                    { "Job", sourceTag == "Adv" ? "" : sourceTag ?? "" },
                    { "overheal", entry.OverHealAmount.ToString(CultureInfo.InvariantCulture) }
                };
                AddCombatAction(
                    (int)SwingType.Healing,
                    entry.IsCritical,
                    "",
                    damage,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    entry.ProcActionName ?? entry.ActionName,
                    atkr,
                    "",
                    tank,
                    tags);
            });
        }

        /// <summary>
        /// Records a shield absorption, taking both ids from the entry itself. The Special column
        /// holds the fixed text "DamageShield", and only the status list is tagged.
        /// </summary>
        public void AddDamageShieldEntry(EnvironmentState state, DateTime timestamp, DamageShieldEntry shieldEntry)
        {
            _benchmarkRepository.Measure("ParseAddDamageShieldEntry", () =>
            {
                if (!_actWrapper.InCombat)
                {
                    return;
                }

                if (!CheckParseFilter(state, shieldEntry.SourceId, shieldEntry.TargetId))
                {
                    return;
                }

                string sourceName = GetCombatantName(state, shieldEntry.SourceId);
                string targetName = GetCombatantName(state, shieldEntry.TargetId);
                Dictionary<string, object> tags = new Dictionary<string, object>
                {
                    { "StatusEffects", shieldEntry.AppliedStatusEffects ?? "" }
                };
                AddCombatAction(
                    (int)SwingType.DamageShield,
                    false,
                    "DamageShield",
                    shieldEntry.Amount,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    shieldEntry.ActionName,
                    sourceName,
                    "",
                    targetName,
                    tags);
            });
        }

        /// <summary>
        /// Maps a resource change to a swing type. A Power increase gives PowerHealing, a Power
        /// decrease gives PowerDrain, and Threat gives Threat; any other resource type stays
        /// Autoattack. The resource type name goes in the Special column, and the tag dictionary is
        /// left empty.
        /// </summary>
        public void AddResourceEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, ResourceEffectEntry resourceEntry)
        {
            _benchmarkRepository.Measure("ParseAddResourceEntry", () =>
            {
                if (!_actWrapper.InCombat)
                {
                    return;
                }

                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                string source = GetCombatantName(state, sourceId);
                string target = GetCombatantName(state, targetId);
                Dictionary<string, object> tags = new Dictionary<string, object>();
                SwingType swingType = SwingType.Autoattack;
                if (resourceEntry.ResourceType == ResourceType.Power &&
                    resourceEntry.Increase)
                {
                    swingType = SwingType.PowerHealing;
                }
                else if (resourceEntry.ResourceType == ResourceType.Power &&
                    !resourceEntry.Increase)
                {
                    swingType = SwingType.PowerDrain;
                }
                else if (resourceEntry.ResourceType == ResourceType.Threat)
                {
                    swingType = SwingType.Threat;
                }

                AddCombatAction(
                    (int)swingType,
                    false,
                    resourceEntry.ResourceType.ToString(),
                    resourceEntry.Amount,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    resourceEntry.ActionName,
                    source,
                    "",
                    target,
                    tags);
            });
        }

        /// <summary>
        /// Records a kill as a Death swing, using the wrapper's Death value and the attack name
        /// "Killing". It passes death=true to the filter, so events whose source or target is named
        /// "unknown" still get through.
        /// </summary>
        public void AddDeathEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId)
        {
            _benchmarkRepository.Measure("ParseAddDeathEntry", () =>
            {
                if (!_actWrapper.InCombat)
                {
                    return;
                }

                if (!CheckParseFilter(state, sourceId, targetId, true))
                {
                    return;
                }

                string sourceName = GetCombatantName(state, sourceId);
                string targetName = GetCombatantName(state, targetId);

                // With pet combining on, a target whose BNpcNameId the name resource marks as a
                // turret produces no death entry. Both names have already been looked up by this
                // point.
                if (!_settingsMediator.ParseSettings.DisableCombinePets && state.Combatants.TryGetValue(targetId, out var targetState) && _nameResource.IsTurret(targetState.BNpcNameId))
                {
                    return;
                }

                AddCombatAction(
                    (int)SwingType.Death,
                    false,
                    "",
                    _actWrapper.Death,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    "Killing",
                    sourceName,
                    "",
                    targetName,
                    null);
            });
        }

        /// <summary>
        /// Logs a status application as a Status swing with no damage. It goes straight to the
        /// wrapper, bypassing SetEncounter, and only while in combat; the filter and the tag
        /// building still run outside combat.
        /// </summary>
        public void AddStatusEffect(EnvironmentState state, DateTime timestamp, string statusName, uint sourceId, uint targetId, double Duration, ushort param, byte? extraByte0, byte? extraByte1, byte? extraByte2)
        {
            _benchmarkRepository.Measure("ParseAddStatusEntry", () =>
            {
                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                CombatantState source = null;
                state.Combatants.TryGetValue(sourceId, out source);

                string sourceTag = null;

                if (source != null)
                {
                    sourceTag = source.Job.ToString();
                }

                string atkr = GetCombatantName(state, sourceId);
                string tank = GetCombatantName(state, targetId);

                // Params and the three optional bytes print as hex with at least two digits, so a
                // param of 0x1234 gives "1234". A null byte formats as an empty string.
                Dictionary<string, object> tags = new Dictionary<string, object>
                {
                    { "Job", sourceTag == "Adv" ? "" : sourceTag ?? "" },
                    { "SourceId", string.Format("{0:X4}", sourceId) },
                    { "TargetId", string.Format("{0:X4}", targetId) },
                    { "StatusDuration", Duration },
                    { "Params", string.Format("{0:X2}", param) },
                    { "BuffByte1", string.Format("{0:X2}", extraByte0) },
                    { "BuffByte2", string.Format("{0:X2}", extraByte1) },
                    { "BuffByte3", string.Format("{0:X2}", extraByte2) },
                };

                if (_actWrapper.InCombat)
                {
                    _actWrapper.AddCombatAction(
                        (int)SwingType.Status,
                        false,
                        "",
                        _actWrapper.NoDamage,
                        timestamp,
                        _actWrapper.GlobalTimeSorter,
                        statusName,
                        atkr,
                        "",
                        tank,
                        tags);
                }
            });
        }

        /// <summary>
        /// Records a cancelled action with no damage, putting cancelType in the Special column. The
        /// swing type is Damage if isDamage is set, otherwise Healing if isHeal is set, otherwise
        /// Death, so isDamage wins when both flags are set.
        /// </summary>
        public void AddCancelEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, string actionName, string cancelType, bool isHeal, bool isDamage)
        {
            _benchmarkRepository.Measure("ParseAddCancelEntry", () =>
            {
                if (!_actWrapper.InCombat)
                {
                    return;
                }

                if (!CheckParseFilter(state, sourceId, targetId))
                {
                    return;
                }

                string atkr = GetCombatantName(state, sourceId);
                string tank = GetCombatantName(state, targetId);
                int swingType;
                if (isDamage)
                {
                    swingType = (int)SwingType.Damage;
                }
                else if (isHeal)
                {
                    swingType = (int)SwingType.Healing;
                }
                else
                {
                    swingType = (int)SwingType.Death;
                }

                AddCombatAction(
                    swingType,
                    false,
                    cancelType,
                    _actWrapper.NoDamage,
                    timestamp,
                    _actWrapper.GlobalTimeSorter,
                    actionName,
                    atkr,
                    "",
                    tank,
                    null);
            });
        }

        /// <summary>
        /// Passes the zone name on to ACT unchanged.
        /// </summary>
        public void ChangeTerritory(string territoryName)
        {
            _actWrapper.ChangeZone(territoryName);
        }

        public void EchoCommand(string command)
        {
            _actWrapper.ActCommands(command);
        }

        /// <summary>
        /// Resolves the name that ACT shows for an id. The player id always maps to ACT's character
        /// name, and an id that is not in Combatants maps to "Unknown".
        /// </summary>
        private string GetCombatantName(EnvironmentState state, uint id)
        {
            CombatantState combatant = null;
            if (id == state.PlayerId)
            {
                return _actWrapper.CharName;
            }
            else if (state.Combatants.TryGetValue(id, out combatant))
            {
                string name = combatant.Name;

                // A blank name becomes "Unknown", but the checks that follow still run.
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = "Unknown";
                }

                // A combatant with BNpcNameId 0 and a world name that shares its stored name,
                // case-insensitively, with any other combatant gets the world appended, as in
                // "Name-World". The comparison uses the stored Name, not the "Unknown" substitute.
                if (combatant.BNpcNameId == 0 &&
                    !string.IsNullOrWhiteSpace(combatant.WorldName) &&
                    state.Combatants.Any(x =>
                        x.Key != id &&
                        string.Equals(x.Value.Name, combatant.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    name += "-" + combatant.WorldName;
                }

                // The parent name is null when the combatant has no resolvable parent (see
                // GetParentName).
                string parentName = GetParentName(state, combatant.ParentId);

                // With pet combining on, a combatant the name resource marks as a pet is given its
                // owner's name, so ACT records it under the owner. For example, a pet of the
                // player returns the character name.
                if (!_settingsMediator.ParseSettings.DisableCombinePets && !string.IsNullOrWhiteSpace(parentName) && _nameResource.IsPet(combatant.BNpcNameId))
                {
                    return parentName;
                }

                if (string.IsNullOrWhiteSpace(parentName))
                {
                    return name;
                }

                // Any other combatant with an owner shows as "Name (Owner)".
                return name + " (" + parentName + ")";
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns null for a parentId of 0 or 0xE0000000 and for ids not in Combatants; the player
        /// id maps to ACT's character name. It applies the same world-suffix rule as
        /// GetCombatantName but does not replace a blank name.
        /// </summary>
        private string GetParentName(EnvironmentState state, uint parentId)
        {
            CombatantState parentCombatant = null;
            string parentName = null;
            if (parentId != 0 && parentId != 0xE0000000)
            {
                if (parentId == state.PlayerId)
                {
                    parentName = _actWrapper.CharName;
                }
                else if (state.Combatants.TryGetValue(parentId, out parentCombatant))
                {
                    parentName = state.Combatants[parentId].Name;

                    if (parentCombatant.BNpcNameId == 0 &&
                        !string.IsNullOrWhiteSpace(parentCombatant.WorldName) &&
                        state.Combatants.Any(x =>
                            x.Key != parentId &&
                            string.Equals(x.Value.Name, parentCombatant.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        parentName += "-" + parentCombatant.WorldName;
                    }
                }
            }
            return parentName;
        }

        /// <summary>
        /// Decides whether an event between these ids is kept under the chosen filter mode. The
        /// checks run in order. Mode All keeps everything. For deaths, a source or target named
        /// "unknown" is kept. Anything done by or to the player, directly or through a combatant
        /// whose ParentId is the player, is kept. Without party data, nothing else is kept.
        /// </summary>
        private bool CheckParseFilter(EnvironmentState state, uint sourceId, uint targetId, bool death = false)
        {
            if (_settingsMediator.ParseSettings.ParseFilter == ParseFilterMode.All)
            {
                return true;
            }

            // Ids that are not in Combatants leave source or target null, so such an event can
            // pass only under All or through the other side.
            CombatantState source = null;
            if (state.Combatants.ContainsKey(sourceId))
            {
                source = state.Combatants[sourceId];
            }

            CombatantState target = null;
            if (state.Combatants.ContainsKey(targetId))
            {
                target = state.Combatants[targetId];
            }

            if (death)
            {
                if (source?.Name == "unknown" || target?.Name == "unknown")
                {
                    return true;
                }
            }

            if (source?.Id == state.PlayerId || target?.Id == state.PlayerId)
            {
                return true;
            }

            if (source?.ParentId == state.PlayerId || target?.ParentId == state.PlayerId)
            {
                return true;
            }

            // A null or empty PartyMembers, or a PartyCount of 0, ends the check here for both
            // party modes.
            if (state.PartyMembers == null || !state.PartyMembers.Any() || state.PartyCount == 0)
            {
                return false;
            }

            if (_settingsMediator.ParseSettings.ParseFilter == ParseFilterMode.PartyOnly)
            {
                // PartyOnly looks only at the first PartyCount ids of PartyMembers. A pet passes
                // through its ParentId.
                if (target != null && state.PartyMembers.Take(state.PartyCount).Contains(target.Id)) return true;
                if (source != null && state.PartyMembers.Take(state.PartyCount).Contains(source.Id)) return true;

                if (target != null && state.PartyMembers.Take(state.PartyCount).Contains(target.ParentId)) return true;
                if (source != null && state.PartyMembers.Take(state.PartyCount).Contains(source.ParentId)) return true;
            }
            else if (_settingsMediator.ParseSettings.ParseFilter == ParseFilterMode.AllianceOnly)
            {
                // AllianceOnly searches the whole PartyMembers list.
                if (target != null && state.PartyMembers.Contains(target.Id)) return true;
                if (source != null && state.PartyMembers.Contains(source.Id)) return true;

                if (target != null && state.PartyMembers.Contains(target.ParentId)) return true;
                if (source != null && state.PartyMembers.Contains(source.ParentId)) return true;
            }

            // Any other mode, or no match, rejects the event.
            return false;
        }

        /// <summary>
        /// Records the action only when SetEncounter accepts the time, attacker and victim;
        /// otherwise it is dropped without notice.
        /// </summary>
        private void AddCombatAction(int SwingType, bool Critical, string Special, long damage, DateTime Time, int TimeSorter, string theAttackType, string Attacker, string theDamageType, string Victim, Dictionary<string, object> Tags)
        {
            if (_actWrapper.SetEncounter(Time, Attacker, Victim))
            {
                _actWrapper.AddCombatAction(
                    SwingType,
                    Critical,
                    Special,
                    damage,
                    Time,
                    TimeSorter,
                    theAttackType,
                    Attacker,
                    theDamageType,
                    Victim,
                    Tags);
            }
        }

        /// <summary>
        /// Ends combat only if ACT is in combat, passing actExport through.
        /// </summary>
        public void StopCombat(bool actExport)
        {
            if (_actWrapper.InCombat)
            {
                _actWrapper.EndCombat(actExport);
            }
        }
    }
}
