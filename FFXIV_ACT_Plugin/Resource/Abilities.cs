/*
 * Loads ability, buff and job damage-type definitions from XML files embedded as manifest
 * resources, and answers lookups against them by name, numeric id, buff id and buff name.
 * Initialize picks a patch entry from a fixed table by comparing its keys with a start date. It
 * then reads every patch file up to that version in ascending version order, so later files
 * replace earlier abilities that share a name or id. For language ids 2 to 6 it rewrites effect
 * limitto names, and it builds the buff-id lookup last from the final abilities. The constructor
 * subscribes to settings changes, which rerun Initialize, and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using System.Diagnostics;
using System.Globalization;
using FFXIV_ACT_Plugin.Config;
using Buff = FFXIV_ACT_Plugin.Resource.Abilities.Buff;
using Effect = FFXIV_ACT_Plugin.Resource.Abilities.Effect;

namespace FFXIV_ACT_Plugin.Resource
{
    public partial class Abilities : IAbilityResource, IDefinitionRepository, IDisposable
    {
        /// <summary>
        /// Keyed by the lowercased ability name and sorted by that key, so name-order searches
        /// below walk it alphabetically. It stays null until the first Initialize, and the guarded
        /// lookups return null until then.
        /// </summary>
        private SortedDictionary<string, Ability> _Abilities = null;
        /// <summary>
        /// Keyed by the numeric id parsed from hex text. It holds only abilities with a nonzero id,
        /// and they are the same Ability objects that were added to _Abilities, so editing one here
        /// is seen there too.
        /// </summary>
        private SortedDictionary<uint, Ability> _SkillAbilities = null;
        /// <summary>
        /// Maps a buff id to the buff and the ability that carries it. It is rebuilt only at the
        /// end of a successful Initialize, so GetBuffById and GetAbilityByBuffId return null before
        /// then.
        /// </summary>
        private SortedDictionary<uint, Tuple<Buff, Ability>> _BuffAbilities = null;

        // Skill IDs
        public const uint
            c_SkillIDTeleport = 5,
            c_SkillIDAttack = 7,
            c_SkillIDShot = 8,
            c_SkillIDBane = 174,
            c_SkillIDAFester = 181,
            c_SkillIDAdloquium = 185, //SCH
            c_SkillIDSuccor = 186, //SCH
            c_SkillIDDreadwyrmTrance = 3581, //SMN
            c_SkillIDEnochian = 3575,
            c_SkillIDStraightShot = 98,
            c_SkillIDBootshine = 53,
            c_SkillIDJump = 92,
            c_SkillIDSpineshatterDive = 95,
            c_SkillIDSpiritsWithin = 29,
            c_SkillIDCleanShot = 2873,
            c_SkillIDRicochet = 2890,
            c_SkillIDDeathBlossom = 2254,
            c_SkillIDStellarBurst = 7440,
            c_SkillIDStellarExplosion = 7441,
            c_SkillIDAkhMorn = 7449,
            c_SkillIDWyrmWave = 7428,
            c_SkillIDClemency = 3541;

        /// <summary>
        /// These values are decimal numbers, while buff ids in the XML are hexadecimal text, so a
        /// file id must be converted before it can be compared with these constants.
        /// </summary>
        public const uint
            c_BuffIDMedicated = 49,
            c_BuffIDUnchained = 92,
            c_BuffIDStoneskin = 151,
            c_BuffIDDivineVeil1 = 726,
            c_BuffIDDivineVeil2 = 727,
            c_BuffIDNocturnalField = 837,
            c_BuffIDSprint = 50,
            c_BuffIDProtect = 146,
            c_BuffIDShell = 147,
            c_BuffIDFoeRequiem = 140,
            c_BuffIDPoison = 18,
            c_BuffIDBattleVoice = 141,
            c_BuffIDMantra = 102,
            c_BuffIDShadowFlare = 190,
            c_BuffIDFlamingArrow = 249,
            c_BuffIDSaltedEarth = 749,
            c_BuffIDWildfire = 861,
            c_BuffIDInternalRelease = 100,
            c_BuffIDDreadwyrmTrance = 808, //SMN
            c_BuffIDEnochian = 868,
            c_BuffIDOffGuard = 1717,
            c_BuffIDDoubleEdge = 1653,
            c_BuffIDShakeItOff = 1457,
            c_BuffIDEarthenArmor = 1936,
            c_BuffIDKaiten = 1229,
            c_BuffIDBoost = 1716,
            c_BuffIDLogosBoost = 1656,
            c_BuffIDBalance = 829,
            c_BuffIDKassatsu = 497,
            c_BuffIDDivineBenison = 1218,
            c_BuffIDNocturnalOpposition = 1880,
            c_BuffIDCelestialIntersectionShield = 1889,
            c_BuffIDNocturnalBalance = 1921,
            c_BuffIDCleanerShot = 857,
            c_BuffIDAsylum = 739,
            c_BuffIDScourge = 741,
            c_BuffIDFlamethrower = 1205,
            c_BuffIDStoneskinPhysical = 152,
            c_BuffIDStoneskinMagical = 153,
            c_BuffIDBlackestNight = 1178,
            c_BuffIDRuination = 1291,
            c_BuffIDDarkArts = 752,
            c_BuffIDExpandedRoyalRoad = 817,
            c_BuffIDEnhancedRoyalRoad = 816,
            c_BuffIDSacredSoilGroundEffect = 1944,
            c_BuffIDSacredSoilRegen = 299;


        /// <summary>
        /// One row of the patch table. The version is compared numerically to decide which files
        /// load and in what order, and the file name is appended to the assembly name to form a
        /// manifest resource name.
        /// </summary>
        private class PatchData
        {
            public double version;
            public string AbilityXmlFile;
        }

        /// <summary>
        /// Filled once on the first Initialize and reused afterwards. Each key is compared with
        /// startDate to pick the highest patch that loads.
        /// </summary>
        private Dictionary<DateTime, PatchData> _PatchNumbers = new Dictionary<DateTime, PatchData>();
        /// <summary>
        /// Job id to default damage type. The field initializer keeps it non-null, so
        /// GetDamageTypeForSkill can run before Initialize and simply find nothing.
        /// </summary>
        private SortedDictionary<int, DamageType> _JobDamageTypes = new SortedDictionary<int, DamageType>();
        /// <summary>
        /// Kept so Dispose can remove the same handler that the constructor added.
        /// </summary>
        private ISettingsManager _settingsManager;

        /// <summary>
        /// This returns the backing array itself, so a caller that writes into it changes the
        /// shared list.
        /// </summary>
        public uint[] SkillIDRedirectList => _skillIDRedirectList;

        private readonly uint[] _skillIDRedirectList = new uint[]
        {
            12911,

            18463,

            22823,

            22824,

            22879, 22878,
        };

        // Constructor
        public Abilities(ISettingsManager settingsManager)
        {
            // The constructor loads nothing. Until Initialize is called directly or a settings
            // change fires, the lookup dictionaries stay null.
            _settingsManager = settingsManager;
            // While subscribed, the settings manager holds a reference to this instance through
            // the handler, until Dispose removes it.
            _settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
        }

        /// <summary>
        /// Fires each time the parse settings change. It reloads with today's date, so the patch
        /// chosen depends on the current day.
        /// </summary>
        private void OnParseSettingsChanged(object sender, ParseSettings settings)
        {
            //turns out there already a built in "Today" variable
            Initialize(settings.LanguageID, DateTime.Today);
        }
        // Initialize the resource data
        public void Initialize(int LanguageID, DateTime startDate)
        {
            // Name and id lookups are rebuilt from scratch on every call. The buff lookup is only
            // replaced further down, after parsing succeeds.
            _Abilities = new SortedDictionary<string, Ability>();
            // Ids are rebuilt together with names, so an ability from an earlier Initialize can't
            // linger in one map while it is missing from the other.
            _SkillAbilities = new SortedDictionary<uint, Ability>();
            _JobDamageTypes = new SortedDictionary<int, DamageType>();
            // Declared outside the loop, so each file's stream replaces the previous one after
            // that one is closed.
            Stream ResourceStream = null;
            XDocument document = new XDocument();

            // The patch table is filled only on the first call. Later reloads reuse it, which
            // keeps Add from throwing on duplicate keys.
            if (_PatchNumbers.Count == 0)
            {
                // Keys are DateTime values built from raw tick counts that differ by a single tick
                // each. Initialize compares these keys against startDate, so a new patch needs a
                // key that is later than every existing one.
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000000L), new PatchData() { version = 500, AbilityXmlFile = "abilities_500.xml" });
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000001L), new PatchData() { version = 505, AbilityXmlFile = "abilities_505.xml" });
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000002L), new PatchData() { version = 508, AbilityXmlFile = "abilities_508.xml" });
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000003L), new PatchData() { version = 510, AbilityXmlFile = "abilities_510.xml" });
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000004L), new PatchData() { version = 520, AbilityXmlFile = "abilities_520.xml" });
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000005L), new PatchData() { version = 530, AbilityXmlFile = "abilities_530.xml" });
                _PatchNumbers.Add(DateTime.FromBinary(640290528000000006L), new PatchData() { version = 540, AbilityXmlFile = "abilities_540.xml" });
            }

            // Picks the patch whose key is the latest date after startDate. If no key is later
            // than startDate, First() throws InvalidOperationException before the try block, so
            // the exception is not caught or logged here.
            PatchData patchNumber = _PatchNumbers.OrderByDescending(x => x.Key).Where(x => x.Key > startDate).First().Value;
            // Resource names are built from this assembly's short name, so the XML files must be
            // embedded in the same assembly as this class.
            Assembly assembly = typeof(Abilities).Module.Assembly;

            // On this early return the name and id maps are the empty ones just created, while
            // _BuffAbilities keeps whatever the previous Initialize built.
            if (assembly == null)
            {
                Trace.WriteLine("WARNING: Cannot find Module Assembly to load abilities.xml.  Combat Log Parsing quality will be poor.", "FFXIV_ACT_Plugin");
                return;
            }

            try
            {
                //
                //  After reading the Launch version, parse any additional files in ascending order up to the current version
                //  In this way, buffs and other abilities are reserved for the versions that contain them
                //

                foreach (PatchData version in from x in _PatchNumbers where x.Value.version <= patchNumber.version orderby x.Value.version select x.Value)
                {
                    // Each name is the assembly name, a dot, then the file name. For an assembly
                    // called Plugin, the version 505 entry becomes "Plugin.abilities_505.xml".
                    ResourceStream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + version.AbilityXmlFile);
                    if (ResourceStream == null)
                    {
                        Trace.WriteLine("WARNING: Cannot load [" + assembly.GetName().Name + "." + version.AbilityXmlFile + "].  Combat Log Parsing quality will be poor.", "FFXIV_ACT_Plugin");
                        // A missing file is only traced. The remaining versions still load, so
                        // abilities introduced in that file are absent and any earlier definition
                        // of them stays in effect.
                        continue;
                    }

                    // The whole file is read into memory here, and every later step works on the
                    // document, not the stream.
                    document = XDocument.Load(ResourceStream);

                    // If the root element is not AbilityList, Element returns null and the call on
                    // it throws. The catch below then stops all remaining files.
                    foreach (var element in document.Element("AbilityList").Elements("job"))
                    {
                        // Job ids are hexadecimal strings. The first file that declares a job's
                        // damage type keeps it, and later files never override it. Compare this
                        // with abilities, where the last file wins.
                        if (element.Attribute("id") != null && element.Attribute("damagetype") != null && !_JobDamageTypes.ContainsKey(Convert.ToInt32(element.Attribute("id").Value, 16)))
                        {
                            // Job ids are parsed as hex, so "1F" becomes 31. Enum.Parse ignores
                            // case, but an unknown damage type name throws and aborts the load.
                            _JobDamageTypes.Add(Convert.ToInt32(element.Attribute("id").Value, 16), (DamageType)Enum.Parse(typeof(DamageType), element.Attribute("damagetype").Value, true));
                        }
                    }

                    // Import Job Data
                    foreach (var ability in GetAbilityListFromXml(document.Element("AbilityList").Elements("job").SelectMany(x => x.Elements("ability"))))
                    {
                        // Keys are the lowercased name, so names that differ only in case collide
                        // and replace each other.
                        if (_Abilities.ContainsKey(ability.Value.name))
                        {
                            // If we import an ability with the same name as a previously imported one, we override the old one
                            _Abilities[ability.Value.name] = ability.Value;
                        }
                        else
                        {
                            // Abilities keep the order of the sorted key, not the order they
                            // appear in the file.
                            _Abilities.Add(ability.Value.name, ability.Value);
                        }

                        // Abilities without an id attribute get id 0 and are reachable by name
                        // only, never through GetAbilityByID.
                        if (ability.Value.id > 0)
                        {
                            // Ids and names are replaced independently. If file 500 has "a" with
                            // id 10 and file 505 has "b" with id 10, _Abilities keeps both, while
                            // _SkillAbilities[10] now points at "b".
                            if (_SkillAbilities.ContainsKey(ability.Value.id))
                            {
                                _SkillAbilities[ability.Value.id] = ability.Value;
                            }
                            else
                            {
                                _SkillAbilities.Add(ability.Value.id, ability.Value);
                            }
                        }
                    }
                    // close up the stream even if it fails
                    if (ResourceStream != null)
                    {
                        // The stream is closed only after the document has been fully parsed,
                        // because nothing below reads from it again.
                        ResourceStream.Close();
                    }
                }

                // Language ids 2 to 6 are the non-English clients. For them, each limitto entry is
                // mapped through the English name to the ability's name field.
                // GetAbilityListFromXml sets that field to the same lowercased text as
                // englishname, so the mapping relies only on what these files contain.
                if (LanguageID == 2 || LanguageID == 3 || LanguageID == 4 || LanguageID == 5 || LanguageID == 6)
                {
                    // ToList() takes a snapshot before the loop edits limitto entries in place.
                    // Only abilities with a nonzero id are covered, because the query walks
                    // _SkillAbilities.
                    foreach (var effect in (from x in _SkillAbilities from y in x.Value.buffs from z in y.effects where z.limitto.Count > 0 select z).ToList())
                    {
                        // Indexing lets each entry be replaced in place in the same list that the
                        // Effect object holds.
                        for (int il = 0; il < effect.limitto.Count; il++)
                        {
                            // The names come from the file already lowercased, so they match the
                            // lowercased englishname values. If a " (*)" name has two base-name
                            // matches, SingleOrDefault throws, and the catch skips building the
                            // buff lookup.
                            Ability master = GetAbilityByEnglishName(effect.limitto[il]);
                            if (master != null)
                            {
                                effect.limitto[il] = master.name;
                            }
                            else
                            {
                                // Unmatched entries are left exactly as read, so that effect still
                                // filters on the English text.
                                Trace.WriteLine("Unable to translate ability [" + effect.limitto[il] + "].", "FFXIV_ACT_Plugin");
                            }
                        }
                    }
                }

                // Built after translation so it holds the final Buff objects. When several
                // abilities share a buff id, the first one in _Abilities name order is kept.
                _BuffAbilities = new SortedDictionary<uint, Tuple<Buff, Ability>>();
                // Walks every ability in _Abilities key order, including ones with id 0. An
                // ability replaced by name in a later file contributes only its latest buffs.
                foreach (var buffAbility in (from x in _Abilities from y in x.Value.buffs select new { Ability = x.Value, Buff = y }))
                {
                    if (!_BuffAbilities.ContainsKey(buffAbility.Buff.id))
                    {
                        // For example, if abilities "a" and "b" both carry buff id 5, "a" is seen
                        // first and kept, so GetAbilityByBuffId(5) returns "a". Buffs without an
                        // id attribute all share key 0, so only the first of them is stored.
                        _BuffAbilities.Add(buffAbility.Buff.id, new Tuple<Buff, Ability>(buffAbility.Buff, buffAbility.Ability));
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure, the name and id maps keep whatever was added before the
                // exception, and _BuffAbilities keeps its previous value, which is null on the
                // first run.
                Trace.WriteLine("ERROR: Cannot process abilities.xml.  Combat Log Parsing quality will be poor." + ex.ToString(), "FFXIV_ACT_Plugin");
            }
        }

        /// <summary>
        /// Turns ability elements into Ability objects keyed by lowercased name. ToDictionary
        /// throws ArgumentException if two abilities in the same document share a name, and the
        /// caller's catch block then aborts the load.
        /// </summary>
        private SortedDictionary<string, Ability> GetAbilityListFromXml(IEnumerable<XElement> lstElements)
        {
            // An ability needs a name attribute, a proc needs trigger and type, and a potency
            // child needs targetindex and potency; a missing one throws. Decimal and double values
            // use invariant culture, while int.Parse uses the current culture. Lists split on
            // commas without trimming, so limitto "a, b" yields "a" and " b". Absent optional
            // attributes fall back to 0, false, Unknown, All, Increase or byte 255.
            return new SortedDictionary<string, Ability>((from x in lstElements
                                                          select new Ability()
                                                          {
                                                              // Ids are parsed as hexadecimal. For example, an id
                                                              // of "1E" becomes 30. When the attribute is missing,
                                                              // the id is 0.
                                                              id = x.Attribute("id") != null ? Convert.ToUInt32(x.Attribute("id").Value, 16) : 0,
                                                              englishname = x.Attribute("name").Value.ToLower(),
                                                              name = x.Attribute("name").Value.ToLower(),
                                                              jobname = x.Parent != null && x.Parent.Name == "job" && x.Parent.Attribute("name") != null ? x.Parent.Attribute("name").Value.ToLower() : "",
                                                              jobid = x.Parent != null && x.Parent.Name == "job" && x.Parent.Attribute("id") != null ? Convert.ToInt32(x.Parent.Attribute("id").Value, 16) : 0,
                                                              dispel = x.Element("dispel") != null ? true : false,
                                                              isfastability = x.Attribute("isfastability") != null ? bool.Parse(x.Attribute("isfastability").Value) : false,
                                                              absorb = x.Element("absorb") != null ? new Absorb()
                                                              {
                                                                  percent = x.Element("absorb").Attribute("percent") != null ? int.Parse(x.Element("absorb").Attribute("percent").Value) : 0
                                                              } : null,
                                                              damage = x.Element("damage") != null ? new Damage()
                                                              {
                                                                  potency = x.Element("damage").Attribute("potency") != null ? decimal.Parse(x.Element("damage").Attribute("potency").Value, CultureInfo.InvariantCulture) : decimal.Zero,
                                                                  combopotency = x.Element("damage").Attribute("combopotency") != null ? int.Parse(x.Element("damage").Attribute("combopotency").Value) : 0,
                                                                  multipletarget = x.Element("damage").Attribute("multipletarget") != null ? bool.Parse(x.Element("damage").Attribute("multipletarget").Value) : false,
                                                                  damagetype = x.Element("damage").Attribute("damagetype") != null ? (DamageType)Enum.Parse(typeof(DamageType), x.Element("damage").Attribute("damagetype").Value, true) : DamageType.Unknown,
                                                                  elementtype = x.Element("damage").Attribute("elementtype") != null ? (ElementType)Enum.Parse(typeof(ElementType), x.Element("damage").Attribute("elementtype").Value, true) : ElementType.Unknown,
                                                                  damagePotencies = x.Element("damage").Elements("potency") == null ? new List<DamagePotency>() : x.Element("damage").Elements("potency").Select(p => new DamagePotency()
                                                                  {
                                                                      targetindex = int.Parse(p.Attribute("targetindex").Value),
                                                                      potency = decimal.Parse(p.Attribute("potency").Value, CultureInfo.InvariantCulture)
                                                                  }).ToList()
                                                              } : null,
                                                              heal = x.Element("heal") != null ? new Heal()
                                                              {
                                                                  potency = x.Element("heal").Attribute("potency") != null ? int.Parse(x.Element("heal").Attribute("potency").Value) : 0,
                                                                  targettype = x.Element("heal").Attribute("target") != null ? (TargetType)Enum.Parse(typeof(TargetType), x.Element("heal").Attribute("target").Value, true) : TargetType.All,
                                                                  multipletarget = x.Element("heal").Attribute("multipletarget") != null ? bool.Parse(x.Element("heal").Attribute("multipletarget").Value) : false
                                                              } : null,
                                                              enmity = x.Element("enmity") != null ? new Enmity()
                                                              {
                                                                  enmitytype = x.Element("enmity").Attribute("enmitytype") != null ? (EnmityType)Enum.Parse(typeof(EnmityType), x.Element("enmity").Attribute("enmitytype").Value, true) : EnmityType.Increase,
                                                                  multipletarget = x.Element("enmity").Attribute("multipletarget") != null ? bool.Parse(x.Element("enmity").Attribute("multipletarget").Value) : false
                                                              } : null,
                                                              powerheal = x.Element("powerheal") != null ? new PowerHeal()
                                                              {
                                                                  potency = x.Element("powerheal").Attribute("potency") != null ? int.Parse(x.Element("powerheal").Attribute("potency").Value) : 0,
                                                                  targettype = x.Element("powerheal").Attribute("target") != null ? (TargetType)Enum.Parse(typeof(TargetType), x.Element("powerheal").Attribute("target").Value, true) : TargetType.All,
                                                                  multipletarget = x.Element("powerheal").Attribute("multipletarget") != null ? bool.Parse(x.Element("powerheal").Attribute("multipletarget").Value) : false
                                                              } : null,
                                                              buffs = x.Elements("buff") == null ? new List<Buff>() : x.Elements("buff").Select(b => new Buff()
                                                              {
                                                                  id = b.Attribute("id") != null ? Convert.ToUInt32(b.Attribute("id").Value, 16) : 0,
                                                                  name = b.Attribute("name") != null ? b.Attribute("name").Value.ToLower() : "",
                                                                  duration = b.Attribute("duration") != null ? int.Parse(b.Attribute("duration").Value) : 0,
                                                                  damageshield = b.Attribute("damageshield") != null ? bool.Parse(b.Attribute("damageshield").Value) : false,
                                                                  damageshieldtype = b.Attribute("damageshieldtype") != null ? (Definitions.DamageShield.DamageShieldType)Enum.Parse(typeof(Definitions.DamageShield.DamageShieldType), b.Attribute("damageshieldtype").Value, true) : Definitions.DamageShield.DamageShieldType.MaxHpPercentage,
                                                                  damageshieldamount = b.Attribute("damageshieldamount") != null ? double.Parse(b.Attribute("damageshieldamount").Value, CultureInfo.InvariantCulture) : 0,
                                                                  targettype = b.Attribute("target") != null ? (TargetType)Enum.Parse(typeof(TargetType), b.Attribute("target").Value, true) : TargetType.All,
                                                                  useeffectbytes = b.Attribute("useeffectbytes") != null ? bool.Parse(b.Attribute("useeffectbytes").Value) : false,
                                                                  effects = b.Elements("effect").Count() == 0 ? new List<Effect>() : b.Elements("effect").Select(y => new Effect()
                                                                  {
                                                                      type = y.Attribute("type") != null ? (EffectType)Enum.Parse(typeof(EffectType), y.Attribute("type").Value, true) : EffectType.None,
                                                                      amount = y.Attribute("amount") != null ? decimal.Parse(y.Attribute("amount").Value, CultureInfo.InvariantCulture) : decimal.Zero,
                                                                      isstacked = y.Attribute("isstacked") != null ? bool.Parse(y.Attribute("isstacked").Value) : false,
                                                                      amountbyteindex = y.Attribute("amountbyteindex") != null ? byte.Parse(y.Attribute("amountbyteindex").Value) : (byte)255,
                                                                      limitto = y.Attribute("limitto") == null ? new List<String>() : y.Attribute("limitto").Value.ToLower().Split(',').ToList(),
                                                                      limitto_damagetype = y.Attribute("limitto_damagetype") != null ? (DamageType)Enum.Parse(typeof(DamageType), y.Attribute("limitto_damagetype").Value, true) : DamageType.Unknown,
                                                                      limitto_actioncategory = y.Attribute("limitto_actioncategory") != null ? (ActionCategory)Enum.Parse(typeof(ActionCategory), y.Attribute("limitto_actioncategory").Value, true) : ActionCategory.All,
                                                                      limitto_zoneid = y.Attribute("limitto_zoneid") != null ? Convert.ToInt32(y.Attribute("limitto_zoneid").Value, 16) : 0
                                                                  }).ToList(),
                                                                  overwrites = b.Attribute("overwrites") == null ? new List<String>() : b.Attribute("overwrites").Value.ToLower().Split(',').ToList(),
                                                                  proc = b.Element("proc") != null ? new Proc()
                                                                  {
                                                                      triggertype = (TriggerType)Enum.Parse(typeof(TriggerType), b.Element("proc").Attribute("trigger").Value, true),
                                                                      duration = b.Element("proc").Attribute("duration") != null ? int.Parse(b.Element("proc").Attribute("duration").Value) : 0,
                                                                      percent = b.Element("proc").Attribute("percent") != null ? int.Parse(b.Element("proc").Attribute("percent").Value) : 0,
                                                                      potency = b.Element("proc").Attribute("potency") != null ? int.Parse(b.Element("proc").Attribute("potency").Value) : 0,
                                                                      proctype = (ProcType)Enum.Parse(typeof(ProcType), b.Element("proc").Attribute("type").Value, true),
                                                                      isgroundaoe = b.Element("proc").Attribute("isgroundaoe") != null ? bool.Parse(b.Element("proc").Attribute("isgroundaoe").Value) : false,
                                                                      damagetype = b.Element("proc").Attribute("damagetype") != null ? (DamageType)Enum.Parse(typeof(DamageType), b.Element("proc").Attribute("damagetype").Value, true) : DamageType.Unknown,
                                                                      elementtype = b.Element("proc").Attribute("elementtype") != null ? (ElementType)Enum.Parse(typeof(ElementType), b.Element("proc").Attribute("elementtype").Value, true) : ElementType.Unknown
                                                                  } : null
                                                              }).ToList(),
                                                              overrides = x.Element("override") == null ? new List<Override>() : x.Elements("override").Select(o => new Override()
                                                              {
                                                                  mobname = o.Attribute("mobname") != null ? o.Attribute("mobname").Value.ToLower() : "",
                                                                  multipletarget = o.Attribute("multipletarget") != null ? bool.Parse(o.Attribute("multipletarget").Value) : false
                                                              }).ToList()
                                                          }).ToDictionary(x => x.name, x => x));
        }

        /// <summary>
        /// Percent is an integer, and it is 0 when the absorb element has no percent attribute.
        /// </summary>
        public class Absorb
        {
            public int percent;
        }

        /// <summary>
        /// Null on an ability with no damage element, which GetDamageTypeForSkill treats as
        /// Unknown.
        /// </summary>
        public class Damage
        {
            /// <summary>
            /// Parsed as a decimal with invariant culture, so "1.5" reads the same on any locale.
            /// </summary>
            public decimal potency;
            public int combopotency;
            public bool multipletarget;
            public DamageType damagetype;
            public ElementType elementtype;
            /// <summary>
            /// One entry per potency child element of damage, and an empty list when there are
            /// none.
            /// </summary>
            public IList<DamagePotency> damagePotencies;
        }

        /// <summary>
        /// Pairs a target index with the potency for that target, both read from required
        /// attributes.
        /// </summary>
        public class DamagePotency
        {
            public int targetindex;
            public decimal potency;
        }

        /// <summary>
        /// Targettype defaults to All and potency to 0 when their attributes are missing.
        /// </summary>
        public class Heal
        {
            public int potency;
            public TargetType targettype;
            public bool multipletarget;
        }

        /// <summary>
        /// Trigger and type have no defaults: a proc element without either attribute throws while
        /// parsing.
        /// </summary>
        public class Proc
        {
            public TriggerType triggertype;
            public ProcType proctype;
            public int potency;
            public int duration;
            public int percent;
            public bool isgroundaoe;
            public DamageType damagetype;
            public ElementType elementtype;
        }

        /// <summary>
        /// One modifier inside a buff. Its limitto fields narrow which actions, damage types,
        /// action categories or zones it applies to, and each one defaults to an empty or catch-all
        /// value.
        /// </summary>
        public class Effect
        {
            public EffectType type;
            public decimal amount;
            public bool isstacked;
            /// <summary>
            /// Lowercased ability names. For language ids 2 to 6, Initialize overwrites these
            /// entries in place with the matched ability's name.
            /// </summary>
            public IList<String> limitto;
            public DamageType limitto_damagetype;
            public ActionCategory limitto_actioncategory;
            /// <summary>
            /// Parsed as hexadecimal, and 0 when absent.
            /// </summary>
            public int limitto_zoneid;
            /// <summary>
            /// Defaults to 255 when the attribute is absent, so a value that fits in a byte is
            /// reserved for "not set".
            /// </summary>
            public byte amountbyteindex;
        }

        /// <summary>
        /// Shared between an ability's buffs list and _BuffAbilities, so both refer to the same
        /// object.
        /// </summary>
        public class Buff
        {
            /// <summary>
            /// Parsed from hex. Missing ids become 0, and all such buffs collide on key 0 in the
            /// buff lookup.
            /// </summary>
            public UInt32 id;
            public string name;
            public int duration;
            public bool damageshield;
            public Definitions.DamageShield.DamageShieldType damageshieldtype;
            public double damageshieldamount;
            public TargetType targettype;
            public bool useeffectbytes;
            public Proc proc;
            /// <summary>
            /// Lowercased names from a comma-separated attribute, split without trimming spaces.
            /// </summary>
            public IList<String> overwrites;
            public IList<Effect> effects;
        }

        /// <summary>
        /// Enmitytype defaults to Increase when the enmity element has no enmitytype attribute.
        /// </summary>
        public class Enmity
        {
            public EnmityType enmitytype;
            public bool multipletarget;
        }

        /// <summary>
        /// Same defaults as Heal: potency 0, target All, single target.
        /// </summary>
        public class PowerHeal
        {
            public int potency;
            public bool multipletarget;
            public TargetType targettype;
        }

        /// <summary>
        /// Parsed only when at least one override element is present; otherwise this is an empty
        /// list.
        /// </summary>
        public class Override
        {
            /// <summary>
            /// Lowercased, and empty when the attribute is missing.
            /// </summary>
            public string mobname;
            public bool multipletarget;
        }

        public class Ability
        {
            // Overall Meta Data
            public UInt32 id;
            /// <summary>
            /// Read as hex from the parent job element, and 0 when the ability is not directly
            /// under a job or the job has no id.
            /// </summary>
            public int jobid;
            /// <summary>
            /// Lowercased from the parent job's name. The value "ignore" is what
            /// IsIgnoreAbilityByBuffID looks for.
            /// </summary>
            public string jobname;
            /// <summary>
            /// True whenever a dispel child element exists, whatever its content.
            /// </summary>
            public bool dispel;
            /// <summary>
            /// False unless the attribute is present and parses as true.
            /// </summary>
            public bool isfastability;

            // Effect sections
            public Absorb absorb;
            public Damage damage;
            public Heal heal;
            public Enmity enmity;
            public PowerHeal powerheal;
            /// <summary>
            /// Never null after parsing, so the buff queries can call Any on it directly.
            /// </summary>
            public IList<Buff> buffs;

            // Override
            public IList<Override> overrides;

            // Language specific
            public string name;
            /// <summary>
            /// Set from the same attribute as name and never rewritten, so GetAbilityByEnglishName
            /// still matches after translation.
            /// </summary>
            public string englishname;
        }

        /// <summary>
        /// Value 3 is skipped on purpose. Because HealCastMultiplier is explicitly 4, the members
        /// after it are numbered from there, so the numbers must not shift.
        /// </summary>
        public enum EffectType
        {
            /// <summary>
            /// XML type values are parsed by name, ignoring case. Numeric text also parses, so
            /// stored numbers must stay stable.
            /// </summary>
            None,
            DamageMultiplier,
            DamageReceiveMultiplier,
            HealCastMultiplier = 4,
            HealReceiveMultiplier,
            AddPotency,
            ReplacePotency,
            EchoBuff,
            CritMultiplier,
            DirectHitMultiplier
        }

        /// <summary>
        /// Read from a proc's required type attribute.
        /// </summary>
        public enum ProcType
        {
            None,
            Damage,
            Heal,
            Absorb,
            Reflect
        }

        /// <summary>
        /// Used for heal, powerheal and buff targets. All is the default whenever the target
        /// attribute is missing.
        /// </summary>
        public enum TargetType
        {
            All,
            Self,
            Other
        }

        /// <summary>
        /// Read from a proc's required trigger attribute, ignoring case.
        /// </summary>
        public enum TriggerType
        {
            None,
            DoT,
            HoT,
            DamageDealt,
            DamageReceived,
            GroundAoe,
            HealCast
        }

        /// <summary>
        /// Increase is the parser default, not None.
        /// </summary>
        public enum EnmityType
        {
            None,
            Increase,
            Reduce
        }

        // Public methods
        public Ability GetAbilityByName(string name)
        {
            // The key is case-sensitive against lowercased stored names, so callers must lowercase
            // the name first.
            if (_Abilities == null)
                return null;

            Ability ability;
            if (_Abilities.TryGetValue(name, out ability))
            {
                return ability;
            }

            return null;
        }

        /// <summary>
        /// Only nonzero ids were stored, so asking for 0 always returns null.
        /// </summary>
        public Ability GetAbilityByID(uint ID)
        {
            if (_SkillAbilities == null)
                return null;

            Ability ability;
            if (_SkillAbilities.TryGetValue(ID, out ability))
            {
                return ability;
            }

            return null;
        }

        public Buff GetBuffById(UInt32 Id)
        {
            if (_BuffAbilities == null)
                return null;

            // Two lookups in the sorted map: one to test the key, and one to read it.
            if (_BuffAbilities.ContainsKey(Id))
            {
                return _BuffAbilities[Id].Item1;
            }

            return null;
        }

        /// <summary>
        /// Returns the ability chosen for the buff id when the lookup was built, which is the first
        /// one in name order.
        /// </summary>
        public Ability GetAbilityByBuffId(UInt32 Id)
        {
            if (_BuffAbilities == null)
                return null;

            if (_BuffAbilities.ContainsKey(Id))
            {
                return _BuffAbilities[Id].Item2;
            }

            return null;
        }

        public Ability GetAbilityBySelfBuffName(string name)
        {
            if (_Abilities == null)
                return null;

            // Buff names are stored lowercased, so the lookup name must be lowercased too. The
            // search walks every ability in name order, which makes it linear in the number of
            // abilities.
            return (from x in _Abilities where x.Value.buffs.Any(y => y.targettype == TargetType.Self && y.name == name) select x.Value).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetAbilityBySelfBuffName, any target type matches. The first match in name order
        /// wins, and names must be lowercased.
        /// </summary>
        public Ability GetAbilityByBuffName(string name)
        {
            if (_Abilities == null)
                return null;

            return (from x in _Abilities where x.Value.buffs.Any(y => y.name == name) select x.Value).FirstOrDefault();
        }

        public Ability GetAbilityByEnglishName(string englishName)
        {
            // This compares against englishname exactly, so callers must pass a lowercased name.
            // It reads _SkillAbilities with no null check, which means calling it before
            // Initialize throws.
            var ability = (from x in _SkillAbilities where x.Value.englishname == englishName select x.Value).FirstOrDefault();
            // A name that ends in " (*)" falls back to the base name. For example, "foo (*)"
            // matches "foo". SingleOrDefault throws if two skills share that base name.
            if (ability == null && englishName.EndsWith(" (*)"))
            {
                ability = (from x in _SkillAbilities where x.Value.englishname == englishName.Substring(0, englishName.IndexOf(" (*)")) select x.Value).SingleOrDefault();
            }
            // Null when neither the exact name nor the base name matches.
            return ability;
        }

        public bool IsBuffFromAbility(UInt32 BuffID)
        {
            // Only abilities with a nonzero id count. Throws if called before Initialize.
            return _Abilities.Any(x => x.Value.id > 0 && x.Value.buffs.Any(y => y.id == BuffID));
        }

        public bool IsIgnoreAbilityByBuffID(UInt32 BuffID)
        {
            // Matches abilities under a job whose name attribute is "ignore". Throws if called
            // before Initialize.
            return _Abilities.Any(x => x.Value.jobname == "ignore" && x.Value.buffs.Any(y => y.id == BuffID));
        }

        /// <summary>
        /// The ability's own damage type is used first. The job's default is consulted only when
        /// the ability's type is Unknown and jobid is nonzero. A jobid of 0 returns the ability's
        /// value, which may itself be Unknown.
        /// </summary>
        public DamageType GetDamageTypeForSkill(Ability skill, int jobid)
        {
            // An ability with no damage element is Unknown, whatever job is passed.
            if (skill == null || skill.damage == null)
            {
                return DamageType.Unknown;
            }
            else if (jobid == 0)
            {
                // A jobid of 0 skips the job table entirely.
                return skill.damage.damagetype;
            }
            else if (skill.damage.damagetype != DamageType.Unknown)
            {
                return skill.damage.damagetype;
            }
            else
            {
                // For example, a job element with id "1F" and damagetype set is stored under 31,
                // so a skill with Unknown type and jobid 31 gets that job's type.
                if (_JobDamageTypes.ContainsKey(jobid))
                {
                    return _JobDamageTypes[jobid];
                }
                else
                {
                    return DamageType.Unknown;
                }
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Guards against detaching the handler twice.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Only detaches the settings handler. Nothing else holds unmanaged state, so there is no
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // This can be null only if the constructor received null, and in that case the
                    // constructor itself would have thrown on subscribing.
                    if (_settingsManager != null)
                    {
                        _settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                    }
                }
                // Set even when disposing is false, so a later Dispose(true) will not try to
                // unsubscribe.
                disposedValue = true;
            }
        }
        
        /// <summary>
        /// After this call, settings changes no longer reload the data, but the dictionaries
        /// already built stay readable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
