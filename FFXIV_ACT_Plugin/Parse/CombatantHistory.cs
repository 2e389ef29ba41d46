/*
 * Keeps a roster of the combatants seen while parsing and uses it to annotate log entries with
 * estimated potency. Combatants with a nonzero id go into an id-keyed map mirrored by a name-keyed
 * map of lists. Id-less combatants named in log text go into a separate name-keyed map, and all
 * names are trimmed and lowercased on entry. RecalculateCombatantPotency resolves an entry's actor
 * and target through these maps and feeds crit and direct-hit outcomes into the actor; it then
 * gets a per-potency figure from CalculatePotencyMultiplier, which uses CalculatePotencyBuffEffect
 * and the injected buff history. CheckParseFilter decides which entries count, using the player
 * and party fields set by SetCurrentPlayer and SetCurrentPartyList and the settings delivered
 * through the settings-changed event.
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
    public class CombatantHistory : ICombatantHistory
    {
        private readonly IBuffHistory _buffHistory;
        private readonly IResourceData _resourceData;
        /// <summary>
        /// Combatants with a nonzero id, keyed by that id. Each entry here is also listed under its
        /// lowercased name in m_MemoryCombatantsByName, and AddCombatant and RemoveCombatant update
        /// both maps together.
        /// </summary>
        private SortedDictionary<uint, Combatant> m_MemoryCombatants = new SortedDictionary<uint, Combatant>();
        /// <summary>
        /// Name index over m_MemoryCombatants, holding a list per name because several combatants
        /// can share one name; GetFullCombatant treats more than one match as ambiguous.
        /// </summary>
        private SortedDictionary<string, List<Combatant>> m_MemoryCombatantsByName = new SortedDictionary<string, List<Combatant>>();
        /// <summary>
        /// Combatants with id 0, known only by their log name, one entry per name, so a second
        /// AddCombatant for the same name is ignored. ResetPotencyData clears it on every call.
        /// </summary>
        private SortedDictionary<string, Combatant> m_LogCombatants = new SortedDictionary<string, Combatant>();

        /// <summary>
        /// Live player identity that CheckParseFilter uses for non-import entries; the Import
        /// fields below play the same role for imported entries, chosen by the bImport flag of the
        /// setters.
        /// </summary>
        private uint CurrentPlayerID = 0;
        private string CurrentPlayerName = "";
        private int CurrentPlayerWeaponDamage = 0;
        private uint ImportPlayerID = 0;
        private string ImportPlayerName = "";
        private int ImportPlayerWeaponDamage = 0;

        /// <summary>
        /// Lowercased names of party members that were in m_MemoryCombatants when
        /// SetCurrentPartyList ran, so it can be shorter than PartyIDList. Both stay null until the
        /// first settings change, and CheckParseFilter passes every entry while either is null.
        /// </summary>
        private List<string> PartyList = null;
        private List<uint> PartyIDList = null;
        /// <summary>
        /// Number of leading entries in the party lists that form the current party; CurrentParty
        /// filtering looks only at those, ExtendedParty at all entries.
        /// </summary>
        private int PartyCount = 0;
        public uint CurrentZoneID { get; set; }
        public uint ImportZoneID { get; set; }

        /// <summary>
        /// _settings and the party lists are not set here; they are filled by the
        /// ParseSettingsChanged handler when the settings manager raises that event.
        /// </summary>
        public CombatantHistory(ISettingsManager settingsManager, IBuffHistory buffHistory, IResourceData resourceData)
        {
            settingsManager.ParseSettingsChanged += ChangeSettings;
            _buffHistory = buffHistory;
            _resourceData = resourceData;
        }

        /// <summary>
        /// Latest settings from the event; CheckParseFilter reads its ParseFilter mode.
        /// </summary>
        private ParseSettings _settings;

        private void ChangeSettings(object sender, ParseSettings config)
        {
            this._settings = config;

            // 初始化隊伍名單
            if (PartyList == null || PartyIDList == null)
            {
                // An empty list with count 0 means CurrentParty and ExtendedParty filtering reject
                // every entry the player check did not accept, until a real party list arrives.
                SetCurrentPartyList(0, new List<uint>());
            }
        }

        /// <summary>
        /// Adds or refreshes a combatant. With id &gt; 0 an existing entry is kept as is when job,
        /// level and name all match, and is replaced otherwise; with id 0 an existing log entry of
        /// that name always wins. Changes only to max HP, MP, owner or world never replace an
        /// entry.
        /// </summary>
        public void AddCombatant(uint id, string name, byte jobid, byte level, uint max_hp, uint max_mp, uint owner_id, string worldname)
        {
            // Null becomes empty and the name is normalized, so both name maps are keyed by
            // trimmed lowercase text and name lookups must pass text in that form.
            name = (name ?? "").Trim().ToLower();
            if (id > 0)
            {
                if (m_MemoryCombatants.ContainsKey(id))
                {
                    // A change in job, level or name drops the old entry from both maps so the new
                    // one built below takes its place; the name list is cleared by id, which also
                    // works when the name changed.
                    if (m_MemoryCombatants[id].jobid != jobid || m_MemoryCombatants[id].level != level || m_MemoryCombatants[id].name.ToLower() != name.ToLower())
                    {
                        if (m_MemoryCombatantsByName.ContainsKey(m_MemoryCombatants[id].name.ToLower()))
                        {
                            m_MemoryCombatantsByName[m_MemoryCombatants[id].name.ToLower()].RemoveAll(x => x.id == id);
                        }
                        m_MemoryCombatants.Remove(id);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                if (m_LogCombatants.ContainsKey(name))
                {
                    return;
                }
            }
            var newCombatant = new Combatant();
            newCombatant.id = id;
            // An owner of 0xE0000000 is not copied, so owner_id keeps the Combatant default. Any
            // other value is stored and later matched by the parse filter against player and party
            // ids.
            if (owner_id != 0xE0000000)
            {
                newCombatant.owner_id = owner_id;
            }
            newCombatant.name = name;
            // Abbreviations are built only for names with exactly one space, not at the start; the
            // name is trimmed, so a letter always follows the space. For "stone golem" nameabbrev1
            // is "s. golem" and nameabbrev2 is "stone g.".
            if ((newCombatant.name.IndexOf(' ') == newCombatant.name.LastIndexOf(' ')) && (newCombatant.name.IndexOf(' ') > 0))
            {
                newCombatant.nameabbrev1 = newCombatant.name[0] + ". " + newCombatant.name.Substring(newCombatant.name.IndexOf(' ') + 1);
                newCombatant.nameabbrev2 = newCombatant.name.Substring(0, newCombatant.name.IndexOf(' ') + 1) + newCombatant.name[newCombatant.name.IndexOf(' ') + 1] + ".";
            }
            newCombatant.jobid = jobid;
            newCombatant.level = level;
            newCombatant.max_hp = max_hp;
            newCombatant.max_mp = max_mp;
            newCombatant.worldname = worldname;
            // The same id test as above picks the map: nonzero ids are indexed by id and by name,
            // id 0 only by name in the log map.
            if (id > 0)
            {
                m_MemoryCombatants.Add(id, newCombatant);
                // 更新基於名稱字典
                if (m_MemoryCombatantsByName.ContainsKey(newCombatant.name))
                {
                    m_MemoryCombatantsByName[newCombatant.name].Add(newCombatant);
                }
                else
                {
                    m_MemoryCombatantsByName.Add(newCombatant.name, new List<Combatant>(new Combatant[] { newCombatant }));
                }
            }
            else
            {
                m_LogCombatants.Add(newCombatant.name, newCombatant);
            }
        }

        /// <summary>
        /// Only drops entries with job id 0 or a nonzero owner id; a combatant with a job and no
        /// owner stays in both maps when its removal is requested.
        /// </summary>
        public void RemoveCombatant(uint id)
        {
            if (m_MemoryCombatants.ContainsKey(id))
            {
                var c = m_MemoryCombatants[id];
                if (c.jobid == 0 || c.owner_id > 0)
                {
                    m_MemoryCombatants.Remove(id);
                    // Stored names were already lowercased by AddCombatant, so c.name is exactly
                    // the key of the list holding it.
                    m_MemoryCombatantsByName[c.name].Remove(c);
                }
            }
        }

        /// <summary>
        /// Looks up only id-less log combatants, by exact key, so the name must already be trimmed
        /// and lowercased to match.
        /// </summary>
        public Combatant GetCombatant(string name)
        {
            // if name here is from logfile 
            if (m_LogCombatants.ContainsKey(name))
            {
                return m_LogCombatants[name];
            }
            return null;
        }

        /// <summary>
        /// Returns null for unknown ids, including 0, which never has an entry here because
        /// AddCombatant sends id 0 to the log map.
        /// </summary>
        public Combatant GetCombatant(uint id)
        {
            // if ID here is from network
            if (m_MemoryCombatants.ContainsKey(id))
            {
                return m_MemoryCombatants[id];
            }
            return null;
        }

        /// <summary>
        /// Resolves a log name to a memory combatant: exact name first, then "the " + name, then
        /// the shortened forms. Two combatants with exactly the same name yield null without trying
        /// the later steps, while several "the " matches yield the first one added.
        /// </summary>
        public Combatant GetFullCombatant(string name)
        {
            IEnumerable<Combatant> results = m_MemoryCombatantsByName.ContainsKey(name) ? m_MemoryCombatantsByName[name] : new List<Combatant>();

            // Check for specific case
            if (results.Count() == 1)
            {
                // just 1, just give it back
                return results.First();
            }
            else if (results.Count() == 0)
            {
                // 2. 存在しない場合は 'the ' をつける(例としてはStone Golem)
                results = m_MemoryCombatantsByName.ContainsKey("the " + name) ? m_MemoryCombatantsByName["the " + name] : new List<Combatant>();
                if (results.Count() > 0)
                {
                    // If there's more than one, you've got to be at one specific spot to make those...
                    // screw it, just assume the first, we've got no other option. This is going to be rare anyway
                    return results.First();
                }
                else if (name.EndsWith(".") || name.Contains(". "))
                {
                    // 3. 省略表示の可能性を考慮し、それでもなければ名前を比較する
                    results =  m_MemoryCombatants.Where(x => x.Value.nameabbrev1 == name || x.Value.nameabbrev2 == name).Select(x => x.Value).ToList();
                    // Only an unambiguous abbreviation is accepted: if both "s. golem" and another
                    // combatant's nameabbrev match, nothing is returned.
                    if (results.Count() == 1)
                    {
                        // if it's just 1, just return that one
                        return results.First();
                    }
                }
            }
            else
            {
                // more than one result here, just leave it alone
                return null;
            }
            return null;
        }

        /// <summary>
        /// True only for actors of job 0x1D or 0x1E using one of the listed skills while buff
        /// 0x1f1, from the actor on itself, is recorded at the timestamp.
        /// RecalculateCombatantPotency uses it for job 30 actors to keep such hits out of the
        /// crit-rate sample.
        /// </summary>
        public bool IsKassatsuUp(Combatant actor, DateTime timestamp, uint SkillID)
        {
            if (actor == null || actor.jobid != 0x1D && actor.jobid != 0x1E)
            {
                return false;
            }
            uint[] source = new uint[] { 0x8d9u, 0x8dau, 0x8dbu, 0x8dcu, 0x8dfu, 0x8deu, 0x406bu, 0x406cu };
            // The buff lookup uses the actor as both source and target, with offset 0.
            if (source.Contains<uint>(SkillID) && _buffHistory.GetBuffForCombatant(actor.id, actor.id, timestamp, 0x1f1u, 0).Any<BuffEntry>())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same shape as IsKassatsuUp, for job 0x20 and buff 0x2f0; when it holds,
        /// CalculatePotencyMultiplier returns 0, so these hits never update base potency.
        /// </summary>
        public bool IsDarkArtsUp(Combatant actor, DateTime timestamp, uint SkillID)
        {
            bool darkArtsUp = false;
            if (((actor != null) && (actor.jobid == 0x20)) && (new uint[] { 0xe27u, 0xe2bu, 0xe30u, 0xe31u, 0xe32u, 0xe39u, 0xe3bu, 0x1cdfu, 0x1ce0u }.Contains<uint>(SkillID) && _buffHistory.GetBuffForCombatant(actor.id, actor.id, timestamp, 0x2f0u, 0).Any<BuffEntry>()))
            {
                darkArtsUp = true;
            }
            return darkArtsUp;
        }

        /// <summary>
        /// Adds 100 for each of two buff groups the actor has on the target at the timestamp, at
        /// most 200, and appends one label per group to effects. Several buffs in one group count
        /// once: 0xb3 and 0xbd together give 100, while 0xb3 and 180 give 200.
        /// </summary>
        public int GetFesterPotencyIncrease(uint actorId, uint targetId, DateTime timestamp, ref string effects)
        {
            int potencyIncrease = 0;
            // The ActorID filter ignores buffs that other combatants put on the same target.
            List<BuffEntry> source = (from x in _buffHistory.GetAllBuffsForCombatant(actorId, targetId, timestamp, 0)
                                      where x.ActorID == actorId && new uint[] { 0xb3u, 180u, 0xbdu, 0x4beU, 0x4bfU }.Contains(x.BuffID)
                                      select x).ToList<BuffEntry>();
            int bioUp = ((source.Where(x => (x.BuffID == 0xb3) || (x.BuffID == 0xbd) || (x.BuffID == 0x4be)).Count() > 0)) ? 1 : 0;
            int miasmaUp = ((source.Where(x => (x.BuffID == 180) || (x.BuffID == 0x4bf)).Count() > 0)) ? 1 : 0;
            int potencyMultSingleBuff = 100;
            if (bioUp > 0)
            {
                potencyIncrease += potencyMultSingleBuff;
                effects = effects + string.Format("+({0}){1}, ", potencyMultSingleBuff, "bio");
            }
            if (miasmaUp > 0)
            {
                potencyIncrease += potencyMultSingleBuff;
                effects = effects + string.Format("+({0}){1}, ", potencyMultSingleBuff, "miasma");
            }
            return potencyIncrease;
        }

        /// <summary>
        /// Runs only for autoattack, ability and healing entries. It first fills entry.Actor and
        /// entry.Target, creating placeholder combatants with job and level 0 when the id or name
        /// is unknown. It then updates the actor's running crit, direct-hit and base-potency
        /// figures. Entries with no actor or a non-positive amount stop after the lookup.
        /// </summary>
        public void RecalculateCombatantPotency(LogEntry entry)
        {
            if (entry.swingtype != SwingTypeEnum.Autoattack && entry.swingtype != SwingTypeEnum.Ability && entry.swingtype != SwingTypeEnum.Healing)
            {
                return;
            }
            if (entry.Actor == null)
            {
                if (entry.ActorID > 0)
                {
                    if (!m_MemoryCombatants.ContainsKey(entry.ActorID))
                    {
                        // A job 0 placeholder is replaced when AddCombatant later gets a different
                        // job or level for this id, and RemoveCombatant drops it on request
                        // because its job is 0.
                        AddCombatant(entry.ActorID, entry.actor, 0, 0, 0, 0, 0, "");
                    }
                    entry.Actor = GetCombatant(entry.ActorID);
                }
                else if (!string.IsNullOrEmpty(entry.actor))
                {
                    if (!m_LogCombatants.ContainsKey(entry.actor))
                    {
                        AddCombatant(0, entry.actor, 0, 0, 0, 0, 0, "");
                    }
                    entry.Actor = GetCombatant(entry.actor);
                }
            }
            if (entry.Target == null)
            {
                if (entry.TargetID > 0)
                {
                    if (!m_MemoryCombatants.ContainsKey(entry.TargetID))
                    {
                        AddCombatant(entry.TargetID, entry.target, 0, 0, 0, 0, 0, "");
                    }
                    entry.Target = GetCombatant(entry.TargetID);
                }
                else if (!string.IsNullOrEmpty(entry.target))
                {
                    if (!m_LogCombatants.ContainsKey(entry.target))
                    {
                        AddCombatant(0, entry.target, 0, 0, 0, 0, 0, "");
                    }
                    entry.Target = GetCombatant(entry.target);
                }
            }
            if (entry.Actor == null || entry.amount <= 0)
            {
                return;
            }
            if (entry.swingtype == SwingTypeEnum.Autoattack)
            {
                // Autoattacks feed the crit and direct-hit samples, passing the buff crit percent
                // in effect at that moment.
                decimal buffCrit = _buffHistory.GetPlayerCritBuffPercent(entry.Timestamp, entry.ActorID);
                entry.Actor.UpdateCriticalRate(entry.IsCritical, false, buffCrit);
                entry.Actor.UpdateDirectHitRate(entry.IsDirectHit, false, 0m);
            }
            // Damage skills always sample direct hit. Skills 98 and 53 are left out of the crit
            // sample, as are job 30 actors while IsKassatsuUp holds.
            if (entry.skill?.damage != null)
            {
                entry.Actor.UpdateDirectHitRate(entry.IsDirectHit, false, 0m);
                if (entry.SkillID != 98 && entry.SkillID != 53)
                {
                    if (!(entry.Actor.jobid == 30) || !IsKassatsuUp(entry.Actor, entry.Timestamp, entry.SkillID))
                    {
                        decimal buffCrit = _buffHistory.GetPlayerCritBuffPercent(entry.Timestamp, entry.ActorID);
                        entry.Actor.UpdateCriticalRate(entry.IsCritical, false, buffCrit);
                    }
                }
                // Only a positive multiplier updates base potency, so skills with no potency data,
                // or hits that give 0, leave the actor's figures unchanged.
                entry.damagePotencyMultiplier = CalculatePotencyMultiplier(entry.amount, entry.amount2, entry.IsCritical, entry.IsDirectHit, entry.skill, entry.Actor, entry.Target, entry.Timestamp, entry.BuffTimeOffset, entry.ZoneID, out entry.effects);
                if (entry.damagePotencyMultiplier > 0)
                {
                    entry.Actor.UpdateBasePotency(false, entry.IsCritical, entry.damagePotencyMultiplier, entry.Timestamp);
                }
            }
            // Heals sample direct hit with the heal flag; crit rate and potency are only sampled
            // for heals with positive potency.
            if (entry.skill?.heal?.potency != null)
            {
                entry.Actor.UpdateDirectHitRate(entry.IsDirectHit, true, 0m);
                if (entry.skill.heal.potency > 0)
                {
                    decimal buffCrit = _buffHistory.GetPlayerCritBuffPercent(entry.Timestamp, entry.ActorID);
                    entry.Actor.UpdateCriticalRate(entry.IsCritical, true, buffCrit);
                    entry.healPotencyMultiplier = CalculatePotencyMultiplier(entry.amount, entry.amount2, entry.IsCritical, entry.IsDirectHit, entry.skill, entry.Actor, entry.Target, entry.Timestamp, entry.BuffTimeOffset, entry.ZoneID, out entry.effects);
                    if (entry.IsCritical)
                    {
                        // Critical hits dont have real potency for healing, somewhere Square must have a negative decimal
                        entry.healPotencyMultiplier = 0;
                    }
                    if (entry.healPotencyMultiplier > 0)
                    {
                        entry.Actor.UpdateBasePotency(true, entry.IsCritical, entry.healPotencyMultiplier, entry.Timestamp);
                    }
                }
            }
        }



        /// <summary>
        /// Returns the amount dealt or healed per point of potency: the amount with direct hit and
        /// crit removed, divided by the buffed potency from CalculatePotencyBuffEffect. For
        /// example, a 1250 direct hit with potency 200 and no buffs gives 1250 / 1.25 / 200 = 5. It
        /// returns 0 when there is no skill, no base potency or no positive buffed potency, or when
        /// a job 32 actor has IsDarkArtsUp.
        /// </summary>
        private decimal CalculatePotencyMultiplier(long amount1, int amount2, bool IsCritical, bool IsDirectHit, Ability Skill, Combatant actor, Combatant target, DateTime timestamp, int SecondsOffset, uint ZoneID, out string effects)
        {
            decimal dAmount = amount1;
            decimal BaseSkillPotency = 0;
            effects = ""; // buff name: value (hp, attack potency, etc)

            if (Skill == null)
            {
                return 0;
            }
            if (IsDirectHit)
            {
                // a direct hit typically boosts damage by ~25%
                dAmount = dAmount / 1.25m;
            }
            if (IsCritical)
            {
                // With a measured rate of 0.20, of which 0.10 comes from buffs, the divisor is
                // (0.20 - 0.05 - 0.10) + 1.4 = 1.45; a rate below that floor leaves the divisor at
                // 1.4.
                decimal totalcrit = actor.GetCriticalRate();
                decimal buffcrit = _buffHistory.GetPlayerCritBuffPercent(timestamp, actor.id);
                decimal skillcrit = (totalcrit - 0.05m - buffcrit >= 0 ? (totalcrit - 0.05m - buffcrit) : 0) + 1.4m; // remove the base 5% and existing buff crit percentage + base 140%
                dAmount = dAmount / skillcrit;
            }

            // Use combo potency if we're in a combo
            if (amount2 != 0)
            {
                // Heals have no combo value, so both branches use heal.potency; damage takes
                // combopotency only when amount2 is nonzero.
                if (Skill.damage != null)
                {
                    BaseSkillPotency = Skill.damage.combopotency;
                }
                else if (Skill.heal != null)
                {
                    BaseSkillPotency = Skill.heal.potency;
                }
            }
            else
            {
                if (Skill.damage != null)
                {
                    BaseSkillPotency = Skill.damage.potency;
                }
                else if (Skill.heal != null)
                {
                    BaseSkillPotency = Skill.heal.potency;
                }
            }

            // Without a base potency the amount can't be expressed per potency point, so 0 is
            // returned and the caller skips the sample.
            if (BaseSkillPotency == 0)
            {
                return 0;
            }

            // dAmount now holds the amount killed without the crit and DH modifier
            // calculate if any haste or buffs affecting damage are running now
            decimal buffEffect = CalculatePotencyBuffEffect(BaseSkillPotency, actor, target, Skill.name, Skill, null, timestamp, SecondsOffset, Skill.damage != null ? SwingTypeEnum.Ability : SwingTypeEnum.Healing, ZoneID, out string effects2);
            effects = effects + effects2;
            if (buffEffect > 0)
            {
                dAmount /= buffEffect;
            }
            else
            {
                dAmount = 0;
            }

            // Checked after the buff calculation, so the calculation has already run, including
            // its removal of consumed buffs from the history.
            if (actor.jobid == 32 && IsDarkArtsUp(actor, timestamp, Skill.id))
            {
                return 0;
            }

            return dAmount;
        }

        /// <summary>
        /// Returns basePotency plus additive effects, times the product of every multiplier active
        /// at the timestamp, and appends a "(value)name, " label for each effect used. For example,
        /// a base of 200 on an ability with one 10% POTENCY_MULT and one 5% self multiplier gives
        /// 200 × 1.10 = 220, because self multipliers count only for heals.
        /// </summary>
        public decimal CalculatePotencyBuffEffect(decimal basePotency, Combatant actor, Combatant target, string skillname, Ability skill, Proc proc, DateTime timestamp, int SecondsOffset, SwingTypeEnum swingtype, uint zoneid, out string effects)
        {
            decimal dAmount = basePotency;
            decimal effect = 1;
            effects = "";
            if (actor == null && target == null)
            {
                // I don't know how I haven't seen this problem yet so check for this
                Trace.WriteLine("ERROR: Cannot calculate buffs for [" + skillname + "] at [" + timestamp.TimeOfDay.ToString() + " ].", "FFXIV_ACT_Plugin");
                return dAmount;
            }

            // Jobs 0x05 and 0x17 get a flat level-based multiplier on non-magic skills: ×1.3 at
            // level 0x28 and above, ×1.1 above 0x14, and nothing at 0x14 or below.
            if (actor.jobid == 0x05 || actor.jobid == 0x17)
            {
                if (skill == null || skill.damage?.damagetype != DamageType.MAGIC)
                {
                    if (actor.level >= 0x28)
                    {
                        effect *= 1.3m;
                        effects = effects + string.Format("+({0}){1}, ", 30, "actiondamage");
                    }
                    else if (actor.level > 0x14)
                    {
                        effect *= 1.1m;
                        effects = effects + string.Format("+({0}){1}, ", 10, "actiondamage");
                    }
                }
            }

            // Buff entries are flattened to anonymous records and deduplicated by value, so a buff
            // reported twice with identical fields counts once.
            var source = (from x in _buffHistory.GetEffectBuffsForCombatants((actor == null) ? 0 : actor.id, (target == null) ? 0 : target.id, timestamp, SecondsOffset)
                          select new { actor = x.Actor, target = x.target, targetid = x.TargetID, buff = x.buff, buffstacks = x.buffstacks, buffbytes = x.ExtraBytes, timestamp = x.Timestamp }).Distinct().ToList();
            // Buff 0x6b5 counts only when the acting combatant applied it; copies from other
            // sources are dropped.
            if (source.Any(x => x.buff.id == 0x6b5))
            {
                source.RemoveAll(x => x.buff.id == 0x6b5 && x.actor.id != actor.id);
            }
            // Skill 0xb5 used by job 0x1b gets GetFesterPotencyIncrease added to the base, and the
            // multipliers are later applied to that sum as well.
            if ((actor.jobid == 0x1b) && (actor != null) && (target != null) && (skill != null) && (skill.id == 0xb5))
            {
                dAmount += (decimal)GetFesterPotencyIncrease(actor.id, target.id, timestamp, ref effects);
            }
            // An effect applies when it has no skill limit or lists this skill's lowercased name.
            // It must also name this zone, or have zone 0 while no effect of the same buff names
            // this zone, so zone-specific effects override general ones. Its type must match who
            // holds the buff: self types on the actor, enemy types on the target, POTENCY_ADD on
            // either, ECHO always. Stacks default to 1, except for buff 0x675, which gains one per
            // 3 seconds since it was recorded, so 7 seconds gives 3.
            foreach (var tuple in from x in source
                                  from y in x.buff.effects
                                  where ((y.limitto.Count == 0) || y.limitto.Contains(skillname.ToLower()))
                                        && ((y.limitto_zoneid == zoneid) || ((y.limitto_zoneid == 0) && !(from z in x.buff.effects
                                                                                                            where z.limitto_zoneid == zoneid
                                                                                                            select z).Any()))
                                        && ((y.type == EffectType.ECHO)
                                            || ((actor != null) && (x.targetid == actor.id) && (y.type == EffectType.POTENCY_MULT_SELF))
                                            || ((target != null) && (x.targetid == target.id) && (y.type == EffectType.POTENCY_MULT_ENEMY))
                                            || ((actor != null) && (x.targetid == actor.id) && (y.type == EffectType.POTENCY_ADD))
                                            || ((target != null) && (x.targetid == target.id) && (y.type == EffectType.POTENCY_ADD))
                                            || ((actor != null) && (x.targetid == actor.id) && (y.type == EffectType.POTENCY_SET))
                                            || ((actor != null) && (x.targetid == actor.id) && (y.type == EffectType.POTENCY_MULT))
                                            || ((target != null) && (x.targetid == target.id) && (y.type == EffectType.POTENCY_MULT_COMBO)))
                                  select new { actorjobid = (x.actor != null) ? x.actor.jobid : 0, effect = y, buff = x.buff, buffstacks = (x.buff.id != 0x675) ? (decimal)(x.buffstacks > 0 ? x.buffstacks : 1) : (1m + (decimal)Math.Floor(timestamp.Subtract(x.timestamp).TotalSeconds / 3.0)), buffamount = ((!x.buff.useeffectbytes || (y.amountbyteindex >= 3)) || ((x.buffbytes ?? "").Length != 6)) ? "" : x.buffbytes.Substring(y.amountbyteindex * 2, 2) })
            {
                // Add and set effects change the base rather than the multiplier and apply to
                // every swing type. A POTENCY_SET discards everything added before it, including
                // the Fester increase, so the order of effects decides the result.
                if (tuple.effect.type == EffectType.POTENCY_ADD)
                {
                    dAmount += tuple.effect.amount;
                    effects = effects + $"+({tuple.effect.amount}){tuple.buff.name}, ";
                    continue;
                }
                if (tuple.effect.type == EffectType.POTENCY_SET)
                {
                    dAmount = tuple.effect.amount;
                    effects = effects + $"({tuple.effect.amount}){tuple.buff.name}, ";
                    continue;
                }
                if ((swingtype == SwingTypeEnum.Ability) && (tuple.effect.type == EffectType.POTENCY_MULT))
                {
                    // Skips effects limited to another damage type. An AOE-limited effect still
                    // covers damage skills whose type is DIRECT, THIRD, PHYSICAL or AOE, and a
                    // proc of the matching type also qualifies.
                    if (tuple.effect.limitto_damagetype != DamageType.DAMAGE_ANY && _resourceData.AbilityResource.GetDamageTypeForSkill(skill, actor?.jobid ?? 0) != tuple.effect.limitto_damagetype && !(skill?.damage != null && tuple.effect.limitto_damagetype == DamageType.AOE && (_resourceData.AbilityResource.GetDamageTypeForSkill(skill, actor?.jobid ?? 0) == DamageType.DIRECT || _resourceData.AbilityResource.GetDamageTypeForSkill(skill, actor?.jobid ?? 0) == DamageType.THIRD || _resourceData.AbilityResource.GetDamageTypeForSkill(skill, actor?.jobid ?? 0) == DamageType.PHYSICAL || _resourceData.AbilityResource.GetDamageTypeForSkill(skill, actor?.jobid ?? 0) == DamageType.AOE)) && (proc == null || proc.damagetype != tuple.effect.limitto_damagetype))
                    {
                        continue;
                    }
                    decimal percent = (tuple.effect.amount * tuple.buffstacks);
                    // When the buff opts in, the index is below 3 and ExtraBytes has exactly 6
                    // characters, a two-character hex slice replaces amount times stacks; a slice
                    // of "0A" gives 10, so ×1.10.
                    if (tuple.buffamount != "")
                    {
                        percent = Convert.ToInt16(tuple.buffamount, 0x10);
                    }
                    effect *= 1m + (percent / 100);
                    effects = effects + $"({percent}){tuple.buff.name}, ";
                    // These three buffs are removed from the actor's history once they boost a
                    // hit, so later lookups at or after this timestamp no longer see them.
                    if (tuple.buff.id == 0x4cd || tuple.buff.id == 0x6b4 || tuple.buff.id == 0x678)
                    {
                        _buffHistory.RemoveBuffWithIDs(actor.id, actor.id, tuple.buff.id, timestamp);
                    }
                    continue;
                }
                if ((swingtype == SwingTypeEnum.Ability) && (tuple.effect.type == EffectType.POTENCY_MULT_COMBO))
                {
                    if ((tuple.effect.limitto_damagetype != DamageType.DAMAGE_ANY) && (_resourceData.AbilityResource.GetDamageTypeForSkill(skill, (actor == null) ? 0 : actor.jobid) != tuple.effect.limitto_damagetype) && !((((skill != null) ? skill.damage : null) != null) && (tuple.effect.limitto_damagetype == DamageType.AOE) && ((_resourceData.AbilityResource.GetDamageTypeForSkill(skill, (actor == null) ? 0 : actor.jobid) == DamageType.DIRECT) || (_resourceData.AbilityResource.GetDamageTypeForSkill(skill, (actor == null) ? 0 : actor.jobid) == DamageType.THIRD) || (_resourceData.AbilityResource.GetDamageTypeForSkill(skill, (actor == null) ? 0 : actor.jobid) == DamageType.PHYSICAL) || (_resourceData.AbilityResource.GetDamageTypeForSkill(skill, (actor == null) ? 0 : actor.jobid) == DamageType.AOE))) && ((proc == null) || (proc.damagetype != tuple.effect.limitto_damagetype)))
                    {
                        continue;
                    }
                    // Uses the same damage-type gate as POTENCY_MULT, but without the extra-byte
                    // amount or buff removal: an amount of 5 with 3 stacks gives ×1.15.
                    effect *= 1 + ((tuple.effect.amount * tuple.buffstacks) / 100);
                    effects = effects + $"({(tuple.effect.amount * tuple.buffstacks)}){tuple.buff.name}, ";
                    continue;
                }
                if ((swingtype == SwingTypeEnum.Healing) && ((tuple.effect.type == EffectType.POTENCY_MULT_SELF) || (tuple.effect.type == EffectType.POTENCY_MULT_ENEMY)))
                {
                    // Buff 0x66 gives a flat 5% to heals, ignoring its configured amount, unless
                    // its source's job is 20 or 2; a source with no actor has job 0 and also gets
                    // the flat 5%. From jobs 20 and 2 it scales with amount and stacks like the
                    // other heal multipliers.
                    if ((tuple.buff.id == 0x66) && ((tuple.actorjobid != 20) && (tuple.actorjobid != 2)))
                    {
                        effect *= 1.05m;
                        effects = effects + $"({5}){tuple.buff.name}, ";
                        continue;
                    }
                    effect *= 1 + ((tuple.effect.amount * tuple.buffstacks) / 100);
                    effects = effects + $"({(tuple.effect.amount * tuple.buffstacks)}){tuple.buff.name}, ";
                    continue;
                }
                if (tuple.effect.type == EffectType.ECHO)
                {
                    // Echo takes the history's shared EchoBuffPercent as a fraction instead of the
                    // effect amount, treating values of 0 or below as 0; the label shows the
                    // fraction times 100.
                    effect *= 1 + ((_buffHistory.EchoBuffPercent > 0) ? _buffHistory.EchoBuffPercent : 0);
                    effects = effects + $"({(_buffHistory.EchoBuffPercent * 100)}){tuple.buff.name}, ";
                }
            }
            return dAmount * effect;
        }

        /// <summary>
        /// Strips crit and direct hit with fixed divisors rather than the actor's measured rates:
        /// 1.75 for both, 1.4 for crit alone, 1.25 for direct hit alone. A parried hit with nonzero
        /// amount2 is then divided by 1 + amount2/100, so a 1750 crit direct hit with amount2 20
        /// gives 1000 / 1.2 ≈ 833.33.
        /// </summary>
        public decimal GetBaseAmountDamage(LogEntry entry)
        {
            decimal dAmount = entry.amount;
            if (entry.IsCritical && entry.IsDirectHit)
            {
                dAmount /= 1.75m; // its b/w 1.64{1.25*1.3} and 1.8{1.5*1.2} but 1.75 is right and what FF logs uses
            }
            else if (entry.IsCritical)
            {
                // Crits are set at a 140% modifier
                dAmount /= 1.4m;
            }
            else if (entry.IsDirectHit)
            {
                dAmount /= 1.25m;
            }

            if (entry.IsParry && (entry.amount2 != 0))
            {
                dAmount = dAmount / (1 + ((decimal)entry.amount2 / 100));
            }
            return dAmount;
        }

        /// <summary>
        /// Potency samples of memory combatants are reset only on a full reset. The log combatant
        /// map is cleared on every call, so name-only combatants are recreated by the next entries
        /// that name them.
        /// </summary>
        public void ResetPotencyData(bool bFull)
        {
            if (bFull)
            {
                foreach (var combatant in m_MemoryCombatants.Values)
                {
                    combatant.ResetPotency();
                }
            }
            m_LogCombatants.Clear();
        }

        /// <summary>
        /// Keeps the given ID list itself and rebuilds the name list from the combatants known at
        /// this moment. Members not yet stored are skipped, which leaves PartyList shorter than
        /// PartyIDList until CheckParseFilter rebuilds it.
        /// </summary>
        public void SetCurrentPartyList(int newPartyCount, List<uint> newPartyList)
        {
            PartyCount = newPartyCount;
            PartyList = new List<string>();
            PartyIDList = newPartyList;
            foreach (var member in newPartyList)
            {
                if (m_MemoryCombatants.ContainsKey(member))
                {
                    var mem = m_MemoryCombatants[member];
                    PartyList.Add(mem.name.ToLower());
                }
            }
        }

        /// <summary>
        /// Returns whether an entry passes the configured filter. NoFilter or uninitialized party
        /// lists pass everything, and deaths involving an "unknown" name pass too. The player check
        /// accepts the player's name, the localized You name, or combatants owned by the player,
        /// using the import or live identity according to entry.IsImport. Party modes then match
        /// names or owner ids against the first PartyCount members for CurrentParty, or against all
        /// members for ExtendedParty.
        /// </summary>
        public bool CheckParseFilter(LogEntry entry)
        {
            var mode = this._settings.ParseFilter;
            if (PartyList == null || PartyIDList == null || mode == ParseFilterMode.NoFilter)
            {
                return true;
            }
            if (PartyList.Count != PartyIDList.Count)
            {
                // A length mismatch means some members were unknown when the list was set;
                // rebuilding from the same ID list picks up any that AddCombatant has stored
                // since.
                SetCurrentPartyList(PartyCount, PartyIDList);
            }
            if (entry.actor == "unknown" || entry.target == "unknown")
            {
                if ((Dnum)entry.amount == ACTWrapper.Dnum_Death)
                {
                    return true;
                }
            }
            // CurrentPlayer mode gets only this check; an entry that fails it reaches the final
            // false.
            if (mode == ParseFilterMode.CurrentPlayer || mode == ParseFilterMode.CurrentParty || mode == ParseFilterMode.ExtendedParty)
            {
                if (entry.IsImport)
                {
                    if (entry.target == ImportPlayerName || entry.actor == ImportPlayerName || entry.target == _resourceData.NameResource.You || entry.actor == _resourceData.NameResource.You)
                    {
                        return true;
                    }
                    if (entry.Target?.owner_id == ImportPlayerID)
                    {
                        return true;
                    }
                    if (entry.Actor?.owner_id == ImportPlayerID)
                    {
                        return true;
                    }
                }
                else
                {
                    if (entry.target == CurrentPlayerName || entry.actor == CurrentPlayerName || entry.target == _resourceData.NameResource.You || entry.actor == _resourceData.NameResource.You)
                    {
                        return true;
                    }
                    if (entry.Target?.owner_id == CurrentPlayerID)
                    {
                        return true;
                    }
                    if (entry.Actor?.owner_id == CurrentPlayerID)
                    {
                        return true;
                    }
                }
            }
            if (mode == ParseFilterMode.CurrentParty || mode == ParseFilterMode.ExtendedParty)
            {
                if (PartyList == null || PartyIDList == null)
                {
                    return true;
                }
                // An empty party rejects whatever the player check above did not accept.
                if (PartyList.Count == 0 || PartyCount == 0)
                {
                    return false;
                }
                if (mode == ParseFilterMode.CurrentParty)
                {
                    // Take(PartyCount) limits the match to the leading entries: with a count of 4
                    // in a list of 8, only the first 4 names and ids count.
                    if (PartyList.Take(PartyCount).Contains(entry.target) || PartyList.Take(PartyCount).Contains(entry.actor))
                    {
                        // as long as either the actor or target is a party member, this line should pass
                        return true;
                    }
                    if (entry.Target != null && PartyIDList.Take(PartyCount).Contains(entry.Target.owner_id))
                    {
                        return true;
                    }
                    if (entry.Actor != null && PartyIDList.Take(PartyCount).Contains(entry.Actor.owner_id))
                    {
                        return true;
                    }
                }
                else
                {
                    if (PartyList.Contains(entry.target) || PartyList.Contains(entry.actor))
                    {
                        return true;
                    }
                    if (entry.Target != null && PartyIDList.Contains(entry.Target.owner_id))
                    {
                        return true;
                    }
                    if (entry.Actor != null && PartyIDList.Contains(entry.Actor.owner_id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public string GetCurrentPlayerName(bool bImport)
        {
            return bImport ? ImportPlayerName : CurrentPlayerName;
        }
        /// <summary>
        /// Import and live identities are stored separately, so setting the import player leaves
        /// the live player used for non-import filtering untouched.
        /// </summary>
        public void SetCurrentPlayer(bool bImport, uint PlayerID, string Name)
        {
            if (bImport)
            {
                ImportPlayerID = PlayerID;
                ImportPlayerName = Name;
            }
            else
            {
                CurrentPlayerID = PlayerID;
                CurrentPlayerName = Name;
            }
        }

        public void SetPlayerWeaponDamage(bool bImport, int WeaponDamage)
        {
            if (bImport)
            {
                ImportPlayerWeaponDamage = WeaponDamage;
            }
            else
            {
                CurrentPlayerWeaponDamage = WeaponDamage;
            }
        }
    }
}
