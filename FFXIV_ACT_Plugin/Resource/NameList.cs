/*
 * Keeps per-language name data for combatants, and provides a facade that routes resource lookups
 * to separate lists. NameList refreshes on every ParseSettingsChanged event. It records the
 * language ID, reloads a table of BNpcName kinds from an embedded resource, and swaps in the pet,
 * non-pet and turret name lists and the word for the player. Until the first such event its tests
 * return false and its lists are empty, so the settings manager must raise the event before
 * results matter. FixCombatantName lowercases names and strips articles by language, so they can
 * be matched against the lowercase lists. ResourceData holds injected zone, world, skill, buff,
 * ability and name sources and returns each call's result from one of them.
 */
using System;
using System.Collections.Generic;

namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// List fields are assigned new objects on each settings event for a known language rather than
    /// edited. A caller that kept a list from PetNames therefore still holds the old language's
    /// list after a switch.
    /// </summary>
    public class NameList : INameResource, IDisposable
    {
        /// <summary>
        /// Kept so Dispose can detach the handler that was attached in the constructor.
        /// </summary>
        private FFXIV_ACT_Plugin.Config.ISettingsManager _settingsManager;
        /// <summary>
        /// Language from the last settings event. It is 0 until then, and 0 matches none of
        /// FixCombatantName's branches.
        /// </summary>
        private int _languageID;

        /// <summary>
        /// Nothing is loaded here; all data comes from OnParseSettingsChanged, so the instance
        /// stays empty until the settings manager raises its event.
        /// </summary>
        public NameList(FFXIV_ACT_Plugin.Config.ISettingsManager settingsManager)
        {
            this._settingsManager = settingsManager;
            this._settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
        }

        /// <summary>
        /// Being public, it can also be called directly with a ParseSettings to load data without
        /// waiting for the event.
        /// </summary>
        public void OnParseSettingsChanged(object sender, FFXIV_ACT_Plugin.Config.ParseSettings settings)
        {
            // FixCombatantName branches on this stored ID, while the switch below only fills the
            // lists; both come from the same event.
            _languageID = settings.LanguageID;
            // Pet and turret kinds by BNpcName ID are the same in every language.
            _bNpcNames = Utility.LoadResourceDictionary("BNpcNameList.txt", 10);

            // According to the case comments, 1 and 5 share the English data, 2 is French, 3
            // German, 4 Japanese and 6 Korean. Any other ID hits default and leaves every list and
            // the player word as they were before the call.
            switch (_languageID)
            {
                case 1:
                case 5:/*EN + US*/
                    m_you = "you";
                    // Entries are lower case because FixCombatantName lowers names before
                    // matching.
                    m_PetNames = new List<string>()
                    {
                            "garuda-egi",
                            "titan-egi",
                            "ifrit-egi",
                            "eos",
                            "selene",
                            "seraph",
                            "emerald carbuncle",
                            "topaz carbuncle",
                            "ruby carbuncle",
                            "moonstone carbuncle",
                            "rook autoturret",
                            "bishop autoturret",
                            "automaton queen",
                            "earthly star",
                            "bunshin",
                            "esteem",
                            "demi-bahamut",
                            "demi-phoenix"
                    };
                    m_NonPetNames = new List<string>()
                    {
                            "garuda",
                            "titan",
                            "ifrit"
                    };
                    // In every case the turret names are also in the pet list, so a turret matches
                    // both lists.
                    m_TurretNames = new List<string>()
                    {
                            "rook autoturret",
                            "bishop autoturret",
                            "automaton queen"
                    };
                    break;
                case 2:/*FR*/
                    
                    // The French branch of FixCombatantName never maps a name to You, so this word
                    // is only returned through the You property.
                    m_you = "vous";
                    m_PetNames = new List<string>()
                    {
                            "garuda-egi",
                            "titan-egi",
                            "ifrit-egi",
                            "eos",
                            "selene",
                            "séraphin",
                            "carbuncle émeraude",
                            "carbuncle topaze",
                            "carbuncle rubis",
                            "carbuncle hécatolite",
                            "auto-tourelle tour",
                            "auto-tourelle fou",
                            "automate reine",
                            "étoile terrestre",
                            "ombre",
                            "estime",
                            "demi-bahamut",
                            "demi-phénix"
                    };
                    m_NonPetNames = new List<string>()
                    {
                            "garuda",
                            "titan",
                            "ifrit"
                    };
                    m_TurretNames = new List<string>()
                    {
                            "auto-tourelle tour",
                            "auto-tourelle fou",
                            "automate reine"
                    };
                    break;
                case 3:/*DE*/
                    
                    // The German branch of FixCombatantName maps the name "dich" to this value.
                    m_you = "du";
                    m_PetNames = new List<string>()
                    {
                            "garuda-egi",
                            "titan-egi",
                            "ifrit-egi",
                            "eos",
                            "selene",
                            "seraph",
                            "smaragd-karfunkel",
                            "topas-karfunkel",
                            "rubin-karfunkel",
                            "mondstein-karfunkel",
                            "selbstschuss-gyrocopter turm",
                            "selbstschuss-gyrocopter läufer",
                            "automaton dame",
                            "irdischer stern",
                            "bunshin",
                            "dunkler schatten",
                            "demi-bahamut",
                            "demi-phönix"
                    };
                    m_NonPetNames = new List<string>()
                    {
                            "garuda",
                            "titan",
                            "ifrit"
                    };
                    m_TurretNames = new List<string>()
                    {
                            "selbstschuss-gyrocopter läufer",
                            "selbstschuss-gyrocopter turm",
                            "automaton dame"
                    };
                    break;
                // This case and the Korean one leave m_you untouched, so You keeps the previous
                // language's word, or "you" if none was ever set.
                case 4:/*JP*/
                    // Japanese text has no case, so ToLower leaves these unchanged.
                    // FixCombatantName has no branch for this language, so a log name matches only
                    // when it is exactly one of these entries after trimming.
                    m_PetNames = new List<string>()
                    {
                            "ガルーダ・エギ",
                            "タイタン・エギ",
                            "イフリート・エギ",
                            "フェアリー・エオス",
                            "フェアリー・セレネ",
                            "セラフィム",
                            "カーバンクル・エメラルド",
                            "カーバンクル・トパーズ",
                            "カーバンクル・ルビー",
                            "カーバンクル・ムーンストーン",
                            "オートタレット・ルーク",
                            "オートタレット・ビショップ",
                            "オートマトン・クイーン",
                            "アーサリースター",
                            "分身",
                            "英雄の影身",
                            "デミ・バハムート",
                            "デミ・フェニックス"
                    };
                    m_NonPetNames = new List<string>()
                    {
                            "ガルーダ",
                            "タイタン",
                            "イフリート"
                    };
                    m_TurretNames = new List<string>()
                    {
                            "オートタレット・ルーク",
                            "オートタレット・ビショップ",
                            "オートマトン・クイーン"
                    };
                    break;
                case 6:/*KR*/
                    // FixCombatantName only trims outer spaces for this language, so the inner
                    // spaces in these names must match the log text exactly.
                    m_PetNames = new List<string>()
                    {
                            "가루다 에기",
                            "타이탄 에기",
                            "이프리트 에기",
                            "요정 에오스",
                            "요정 셀레네",
                            "세라핌",
                            "카벙클 에메랄드",
                            "카벙클 토파즈",
                            "카벙클 루비",
                            "카벙클 문스톤",
                            "자동포탑 룩",
                            "자동포탑 비숍",
                            "자동인형 퀸",
                            "지상의 별",
                            "분신",
                            "영웅의 환영",
                            "데미바하무트",
                            "데미피닉스"
                    };
                    m_NonPetNames = new List<string>()
                    {
                            "가루다",
                            "타이탄",
                            "이프리트"
                    };
                    m_TurretNames = new List<string>()
                    {
                            "자동포탑 룩",
                            "자동포탑 비숍",
                            "자동인형 퀸"
                    };
                    break;
                // Unlisted language IDs keep every list and the player word from the previous
                // call, or the initial empty lists and "you".
                default:
                    break;
            }

        }


        /// <summary>
        /// Maps BNpcName IDs, read as decimal, to a kind string; "turret" is the only kind tested
        /// here. It is null before the first settings event, and also when loading fails, because
        /// LoadResourceDictionary returns null on error.
        /// </summary>
        private Dictionary<uint, string> _bNpcNames;

        /// <summary>
        /// A turret counts as a pet too, as in the name lists.
        /// </summary>
        public bool IsPet(uint BNpcNameID)
        {
            // Any ID in the table counts, whatever its kind. A null table means nothing is a pet.
            return _bNpcNames != null && _bNpcNames.ContainsKey(BNpcNameID);
        }

        /// <summary>
        /// Needs the entry's kind to equal "turret" exactly. An ID stored with any other kind is a
        /// pet but not a turret, and a null table gives false.
        /// </summary>
        public bool IsTurret(uint BNpcNameID)
        {
            return _bNpcNames != null && _bNpcNames.TryGetValue(BNpcNameID, out var kind) && kind == "turret";
        }

        /// <summary>
        /// Each getter hands out the live list object held at that moment, not a copy.
        /// </summary>
        private List<string> m_PetNames = new List<string>();
        public List<string> PetNames { get { return m_PetNames; } }

        private List<string> m_NonPetNames = new List<string>();
        public List<string> NonPetNames { get { return m_NonPetNames; } }

        private List<string> m_TurretNames = new List<string>();
        public List<string> TurretNames { get { return m_TurretNames; } }

        /// <summary>
        /// This initial value makes You answer "you" before any settings event and for languages
        /// whose case never sets it.
        /// </summary>
        private string m_you = "you";
        public string You { get { return m_you ?? "you"; } }

        /// <summary>
        /// Normalises a log name for comparison with the lowercase lists. Null becomes "", then the
        /// name is lowercased and trimmed, and article stripping runs only for language 1, 2 or 3.
        /// Language 5 shares the English lists but gets no stripping here.
        /// </summary>
        public string FixCombatantName(string name)
        {
            name = (name ?? string.Empty).ToLower().Trim();
            // The English checks form an else-if chain, so only one leading article is removed:
            // "the a ..." loses only "the ".
            if (_languageID == 1 /*EN*/)
            {
                //remove common leading words
                if (name == null) return "";
                // Checked before the length guard, so "you", three letters long, still maps to
                // You.
                if (name == "you") return this.You;
                // Guards the fixed Substring(0, 4) below, which would throw on shorter strings. It
                // also means four-letter names such as "a ox" keep their article.
                if (name.Length <= 4) return name;

                // Example: " The Goblin " was turned into "the goblin" above and becomes "goblin"
                // here; "an ogre" fails the first two tests and becomes "ogre".
                if (name.Substring(0, 4) == "the ")
                {
                    name = name.Substring(4);
                }

                else if (name.Substring(0, 2) == "a ")
                {
                    name = name.Substring(2);
                }
                else if (name.Substring(0, 3) == "an ")
                {
                    name = name.Substring(3);
                }

            }
            else if (_languageID == 2 /*FR*/)
            {
                //remove common leading words
                if (name.StartsWith("à "))
                {
                    name = name.Substring(2);
                }
                // Each test below runs on the output of the ones before it, so stacked prefixes
                // come off in this fixed order. "à la licorne" loses "à " above and "la " at the
                // end, leaving "licorne", and "de l'ours" ends as "ours". A prefix that comes
                // earlier in this order but appears second in the name, as in "la du x", stays:
                // the result is "du x".
                if (name.StartsWith("du "))
                {
                    name = name.Substring(3);
                }
                if (name.StartsWith("de "))
                {
                    name = name.Substring(3);
                }
                if (name.StartsWith("aux "))
                {
                    name = name.Substring(4);
                }
                if (name.StartsWith("des "))
                {
                    name = name.Substring(4);
                }
                // No space follows "l'" because the elided article is joined directly to the noun.
                if (name.StartsWith("l'"))
                {
                    name = name.Substring(2);
                }
                if (name.StartsWith("au "))
                {
                    name = name.Substring(3);
                }
                if (name.StartsWith("le "))
                {
                    name = name.Substring(3);
                }
                if (name.StartsWith("la "))
                {
                    name = name.Substring(3);
                }
            }
            else if (_languageID == 3 /*DE*/)
            {
                //remove common leading words
                if (name.StartsWith("der "))
                {
                    name = name.Substring(4);
                }
                // As in French, each prefix test sees the result of the previous one, in the order
                // der, den, dem, ein, die, das.
                if (name.StartsWith("den "))
                {
                    name = name.Substring(4);
                }
                if (name.StartsWith("dem "))
                {
                    name = name.Substring(4);
                }
                if (name.StartsWith("ein "))
                {
                    name = name.Substring(4);
                }
                if (name.StartsWith("die "))
                {
                    name = name.Substring(4);
                }
                if (name.StartsWith("das "))
                {
                    name = name.Substring(4);
                }

                //remove common trailing words
                if (name.EndsWith("ten"))
                {
                    // Cuts only the final "en", so the "t" stays: "gepanzerten" becomes
                    // "gepanzert".
                    name = name.Substring(0, name.Length - 2);
                }
                if (name.Contains("nen "))
                {
                    // Replace rewrites every occurrence, not just the first: "seinen hund" becomes
                    // "sein hund".
                    name = name.Replace("nen ", "n ");
                }

                if (name.Contains("ene "))
                {
                    // Example: "verlorene seele" becomes "verloren seele".
                    name = name.Replace("ene ", "en ");
                }

                // The trailing " ein" is removed together with its leading space.
                if (name.EndsWith(" ein"))
                {
                    name = name.Substring(0, name.Length - 4);
                }
                // Compared after all the rewriting, so only a name that is exactly "dich" once
                // lowercased and trimmed maps to You.
                if (name == "dich")
                {
                    return this.You;
                }
            }


            // Any other language ID, including 0 before the first settings event, gets only the
            // lowercased, trimmed name.
            return name;
        }

        #region IDisposable Support
        /// <summary>
        /// Makes a second Dispose do nothing, so the handler is removed only once.
        /// </summary>
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Removing the subscription stops further reloads, and the settings manager's event no
        /// longer holds a reference to this object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_settingsManager != null)
                    {
                        this._settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
            this.Dispose(true);
        }
        #endregion
    }
}








namespace FFXIV_ACT_Plugin.Resource
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Loads nothing itself. Each lookup reflects whatever state the underlying source has reached
    /// through its own settings handling.
    /// </summary>
    public class ResourceData : IResourceData
    {
        /// <summary>
        /// None of the arguments is checked. A null source fails only when one of its lookups is
        /// called, while a null settingsManager fails right away on the subscription below.
        /// </summary>
        public ResourceData(FFXIV_ACT_Plugin.Config.ISettingsManager settingsManager, INameResource nameList, IZoneList zoneList, IWorldList worldList, ISkillList skillList, IBuffList buffList, IAbilityResource abilityResource)
        {
            settingsManager.ParseSettingsChanged += OnParseSettingsChanged;

            _nameList = nameList;
            _zoneList = zoneList;
            _worldList = worldList;
            _skillList = skillList;
            _buffList = buffList;
            _abilities = abilityResource;
        }


        /// <summary>
        /// Records the language only; the sources that depend on it react to the same event through
        /// their own subscriptions.
        /// </summary>
        private void OnParseSettingsChanged(object sender, FFXIV_ACT_Plugin.Config.ParseSettings settings)
        {
            // The older log regexes that followed the language are not part of this build.
            _languageID = settings.LanguageID;
        }
        private int _languageID;


        private readonly INameResource _nameList;
        private readonly IZoneList _zoneList;
        private readonly IWorldList _worldList;
        private readonly ISkillList _skillList;
        private readonly IBuffList _buffList;
        private readonly IAbilityResource _abilities;



        /// <summary>
        /// When the zone source is the ZoneList class, territory IDs resolve through this same
        /// call, because that class merges both into one map.
        /// </summary>
        public string GetZoneNameById(uint ZoneID)
        {
            return this._zoneList.GetZoneNameById(ZoneID);
        }
        public string GetWorldNameById(uint WorldID)
        {
            return this._worldList.GetWorldNameById(WorldID);
        }

        /// <summary>
        /// With SkillList behind it, an unknown ID returns a generated name such as "unknown_1f4"
        /// rather than null, and it returns "" before that list's first load.
        /// </summary>
        public string GetSkillNameByID(uint SkillID)
        {
            return this._skillList.GetSkillNameByID(SkillID);
        }
        public bool IsItemSkillID(uint SkillID)
        {
            return this._skillList.IsItemSkillID(SkillID);
        }


        public string GetBuffNameByID(uint BuffID)
        {
            return this._buffList.GetBuffNameByID(BuffID);
        }


        /// <summary>
        /// skillname is compared exactly as given, and SkillList's names are lowercase, so a name
        /// taken from GetSkillNameByID will match.
        /// </summary>
        public bool IsAutoattackSkill(uint SkillID, string skillname)
        {
            return this._skillList.IsAutoattackSkill(SkillID, skillname);
        }



        public IAbilityResource AbilityResource
        {
            get
            {
                return this._abilities;
            }
        }

        public INameResource NameResource
        {
            get { return _nameList; }
        }




        /// <summary>
        /// Read from the skill source on each access, so it follows that source's latest settings
        /// event.
        /// </summary>
        public string AutoAttackSkillName
        {
            get
            {
                return _skillList.AutoAttackSkillName;
            }
        }
    }
}
