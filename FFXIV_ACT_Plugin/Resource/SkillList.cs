/*
 * Turns numeric action IDs into lowercase names and sorts actions into categories, using tables
 * loaded from embedded text resources whenever the parse settings change. Each settings event sets
 * the localised auto-attack name, loads the skill table for the language (falling back to
 * English), and reloads the item table, which is the same for every language. GetSkillNameByID
 * handles special ID ranges first and then consults the two tables. IsAutoattackSkill and
 * GetActionCategory build on it, and GetActionCategory also reads the injected ability resource.
 * Until the first settings event the tables are null and names come back as "".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FFXIV_ACT_Plugin.Resource
{
    public class SkillList : ISkillList, IActionList, IDisposable
    {


        /// <summary>
        /// Skill names keyed by IDs read as hexadecimal. The whole table is replaced on each
        /// settings change.
        /// </summary>
        private SortedDictionary<uint, string> _SkillList;
        /// <summary>
        /// Item actions in the same file format. They are consulted after the main table and by
        /// IsItemSkillID.
        /// </summary>
        private SortedDictionary<uint, string> _SkillItemList;

        /// <summary>
        /// The public setter allows an override, but the next settings event overwrites it.
        /// </summary>
        public string AutoAttackSkillName { get; set; }

        readonly string c_skillname_autoattack = "autoattack";


        private readonly IAbilityResource _abilities;

        /// <summary>
        /// Nothing is loaded until the settings manager raises ParseSettingsChanged.
        /// </summary>
        public SkillList(FFXIV_ACT_Plugin.Config.ISettingsManager settingsManager, IAbilityResource abilities)
        {
            _settingsManager = settingsManager;
            _abilities = abilities;
            this._settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
        }



        private void OnParseSettingsChanged(object sender, FFXIV_ACT_Plugin.Config.ParseSettings settings)
        {
            // Only ID 4 gets a translated name. Every other language, including French and German,
            // compares against "autoattack".
            switch (settings.LanguageID)
            {
                case 4: /*JP*/
                    this.AutoAttackSkillName = "オートアタック";
                    break;
                default:
                    this.AutoAttackSkillName = this.c_skillname_autoattack;
                    break;
            }





            Stream stream;
            // Languages 1, 2, 3, 4 and 6 have their own skill file; any other ID, such as 5, reads
            // the English one.
            if (settings.LanguageID == 1 /*EN*/)
            {
                stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillList_EN.txt");
            }
            else if (settings.LanguageID == 2 /*FR*/)
            {
                stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillList_FR.txt");
            }
            else if (settings.LanguageID == 3 /*DE*/)
            {
                stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillList_DE.txt");
            }
            else if (settings.LanguageID == 4 /*JP*/)
            {
                stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillList_JP.txt");
            }
            else if (settings.LanguageID == 6 /*KR*/)
            {
                stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillList_KR.txt");
            }
            else
            {
                stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillList_EN.txt");
            }
            // A missing resource yields a null stream, and the StreamReader constructor throws.
            // Nothing here catches it, so the exception reaches whoever raised the event, and the
            // old tables remain.
            using (var sr = new StreamReader(stream))
            {
                // Lines are split on Environment.NewLine and fields on "|", with empty pieces
                // dropped; only lines with exactly two fields survive the filter below.
                var list = (from x in sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                            select x.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();

                // The first field is read as hex, so "1f|name" is stored under 31. A duplicate ID
                // makes ToDictionary throw, and a non-hex ID makes Convert throw; either one
                // aborts the reload.
                _SkillList = new SortedDictionary<uint, string>((from x in list
                                                                 where x.Length == 2
                                                                 select x).ToDictionary(x => Convert.ToUInt32(x[0], 16), x => x[1]));
            }


            // build item action list from SkillItemList.txt

            // read SkillItemList.txt
            stream = typeof(SkillList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.SkillItemList.txt");
            using (var sr = new StreamReader(stream))
            {
                var list = (from x in sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                            select x.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();

                _SkillItemList = new SortedDictionary<uint, string>((from x in list
                                                                     where x.Length == 2
                                                                     select x).ToDictionary(x => Convert.ToUInt32(x[0], 16), x => x[1]));
            }
        }

        /// <summary>
        /// Returns "" before any table is loaded. After that it tests, in order: zero, the item
        /// bit, the mount bits, the skill table, the item table, and finally builds an "unknown_"
        /// name in lowercase hex.
        /// </summary>
        public string GetSkillNameByID(uint SkillID)
        {
            if (_SkillList == null) return "";

            if (SkillID == 0x0)
            {
                return "unknown";
            }
            else if ((SkillID & 0x2000000) > 0) // Item
            {
                // Example: 0x2000123 has the item bit set and becomes "item_123". Because this
                // test comes first, an ID carrying both this bit and a mount bit is named as an
                // item.
                return "item_" + Convert.ToString(SkillID - 0x2000000, 16);
            }
            else if ((SkillID & 0xd000000) > 0) // Minion/Mount
            {
                // Any bit of 0xd000000 triggers this, and the whole 0xd000000 is subtracted:
                // 0xd000010 becomes "mount_10".
                return "mount_" + Convert.ToString(SkillID - 0xd000000, 16);
            }

            string skillname;

            if (_SkillList.TryGetValue(SkillID, out skillname))
            {
                // Table names come back lowercased, which IsAutoattackSkill relies on when it
                // compares names.
                return skillname.ToLower();
            }
            else if (_SkillItemList.TryGetValue(SkillID, out skillname)) // Item
            {
                return skillname.ToLower();
            }
            else
            {
                // Example: ID 500, found in neither table, gives "unknown_1f4".
                return "unknown_" + Convert.ToString(SkillID, 16);
            }

        }
        public string GetActionNameByID(uint ActionID)
        {
            return GetSkillNameByID(ActionID);
        }

        /// <summary>
        /// Auto-attacks by the autoattack test; the rest from the ability's definition: limit
        /// break damage, an ability under the "pet" job, a heal. Anything else is All.
        /// </summary>
        public ActionCategory GetActionCategory(uint ActionID)
        {
            // The first matching test wins, so an ability that is both limit-break damage and
            // under the pet job counts as LimitBreak.
            if (IsAutoattackSkill(ActionID, GetSkillNameByID(ActionID))) return ActionCategory.AutoAttacks;

            // This can be null for an ID with no definition; every null-conditional test below
            // then fails, and the result is All.
            var ability = _abilities.GetAbilityByID(ActionID);
            if (ability?.damage?.damagetype == DamageType.LimitBreak) return ActionCategory.LimitBreak;
            if (ability?.jobname == "pet") return ActionCategory.Pet;
            if (ability?.heal != null) return ActionCategory.Healing;
            return ActionCategory.All;
        }

        /// <summary>
        /// True only for IDs listed in the item table. IDs carrying the 0x2000000 bit are named as
        /// items by GetSkillNameByID but do not pass here unless they are also listed. Before the
        /// first load the table is null.
        /// </summary>
        public bool IsItemSkillID(uint SkillID)
        {
            return _SkillItemList.ContainsKey(SkillID);
        }

        public bool IsAutoattackSkill(uint SkillID, string skillname)
        {
            // IDs 7 and 8 are accepted before the exclusions and name tests.
            if (SkillID == 0x7 || SkillID == 0x8) return true; //autoattack dervish + autoattack

            // Rebuilt on every call. These four IDs are never auto-attacks, even when their name
            // equals one of the names tested below.
            List<uint> ExcludedSkills = new List<uint>();

            ExcludedSkills.Add(0xbe4);
            ExcludedSkills.Add(0xbe5);
            ExcludedSkills.Add(0xbe7);
            ExcludedSkills.Add(0xbde);

            if (ExcludedSkills.Contains(SkillID)) return false; //exclude these skills

            // The names come from the current table on each call, so they follow the loaded
            // language. skillname must be lowercase to match, since GetSkillNameByID returns
            // lowercase.
            if (skillname == GetSkillNameByID(0x7)) return true; //dervish autoattack (fixed, do not localize)
            if (skillname == GetSkillNameByID(0x8)) return true; //autoattack (fixed, do not localize)
            // Holds "autoattack" or the Japanese term, whichever the last settings event set.
            if (skillname == AutoAttackSkillName) return true; //translated autoattack
            return false;


        }




        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Detaching from the settings manager stops any further table reloads.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this._settingsManager != null) this._settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                }

                disposedValue = true;
            }
        }
        private FFXIV_ACT_Plugin.Config.ISettingsManager _settingsManager;


        public void Dispose()
        {
            // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
            this.Dispose(true);
        }
        #endregion

    }
}
