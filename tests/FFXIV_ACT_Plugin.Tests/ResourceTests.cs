/*
 * Checks the name and definition lookups the container serves once the parse settings pick a
 * language. Load builds a new container and pushes a LanguageID before a test resolves any list,
 * and each test disposes its container. The cases cover action, status, territory and world names
 * per language, fallbacks for unknown ids, combatant name fixing, pet and turret ids, action
 * categories, and the potency and status data held by the definition repository.
 */
using System.Linq;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace FFXIV_ACT_Plugin.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// Each call gives a new container, so languages chosen by different tests don't meet.
        /// </summary>
        private static ServiceProvider Load(int languageId)
        {
            var services = CompositionRoot.Build();
            // The language is pushed before the test resolves any list.
            services.GetRequiredService<ISettingsManager>().UpdateParseSettings(new ParseSettings { LanguageID = languageId });
            return services;
        }

        /// <summary>
        /// Language ids 1 to 4 give English, French, German and Japanese names, and id 0 gives the
        /// English ones.
        /// </summary>
        [Theory]
        [InlineData(1, "true thrust", "bio")]
        [InlineData(2, "percée puissante", "bactérie")]
        [InlineData(3, "durchstoß", "bio")]
        [InlineData(4, "トゥルースラスト", "バイオ")]
        [InlineData(0, "true thrust", "bio")]
        public void ActionAndStatusNamesFollowTheLanguage(int languageId, string action, string status)
        {
            using (var services = Load(languageId))
            {
                var actions = services.GetRequiredService<IActionList>();
                var statuses = services.GetRequiredService<IStatusList>();
                Assert.Equal(action, actions.GetActionNameByID(ActionId.TrueThrust));
                Assert.Equal(status, statuses.GetStatusNameByID(StatusId.Bio));
                // Unknown ids become unknown_ plus the id in lowercase hex without leading zeros;
                // an action id with 0x2000000 added gives item_ plus the remainder, here 5.
                Assert.Equal("unknown_9999", actions.GetActionNameByID(0x9999));
                Assert.Equal("unknown_999", statuses.GetStatusNameByID(0x999));
                Assert.Equal("item_5", actions.GetActionNameByID(0x2000005));
            }
        }

        /// <summary>
        /// Before any settings push the action list returns an empty name; after language 6 is
        /// pushed, the same service gives Korean action and territory names.
        /// </summary>
        [Fact]
        public void KoreanListsAndNamesBeforeAnyPush()
        {
            using (var services = CompositionRoot.Build())
            {
                // Resolved before the push, so this checks the lists' state with no language
                // chosen yet.
                Assert.Equal("", services.GetRequiredService<IActionList>().GetActionNameByID(ActionId.Adloquium));
                services.GetRequiredService<ISettingsManager>().UpdateParseSettings(new ParseSettings { LanguageID = 6 });
                Assert.Equal("고무격려책", services.GetRequiredService<IActionList>().GetActionNameByID(ActionId.Adloquium));
                Assert.Equal("그리다니아 신시가지", services.GetRequiredService<ITerritoryList>().GetTerritoryNameById(132));
                Assert.Equal("바하무트 대미궁 (1)", services.GetRequiredService<ITerritoryList>().GetTerritoryNameById(241));
            }
        }

        /// <summary>
        /// An unknown id gives Unknown Zone with the id in lowercase hex, so 999 shows as 3e7.
        /// </summary>
        [Theory]
        [InlineData(132u, "New Gridania")]
        [InlineData(241u, "The Binding Coil of Bahamut - Turn (1)")]
        [InlineData(999u, "Unknown Zone (3e7)")]
        public void TerritoryNames(uint id, string expected)
        {
            using (var services = Load(1))
            {
                Assert.Equal(expected, services.GetRequiredService<ITerritoryList>().GetTerritoryNameById(id));
            }
        }

        /// <summary>
        /// Unknown worlds follow the same pattern as territories, with the id in lowercase hex.
        /// </summary>
        [Theory]
        [InlineData(73u, "Adamantoise")]
        [InlineData(999u, "Unknown World (3e7)")]
        public void WorldNames(uint id, string expected)
        {
            using (var services = Load(1))
            {
                Assert.Equal(expected, services.GetRequiredService<IWorldList>().GetWorldNameById(id));
            }
        }

        /// <summary>
        /// FixCombatantName trims spaces, lowercases, drops a leading article for its language
        /// (The, L', Dem) and turns that language's word for "you" into You; with language 4 the
        /// English article stays.
        /// </summary>
        [Theory]
        [InlineData(1, " The Garuda-Egi ", "garuda-egi", "you")]
        [InlineData(1, "YOU", "you", "you")]
        [InlineData(2, "L'Eos", "eos", "vous")]
        [InlineData(3, "Dem Titan-Egi", "titan-egi", "du")]
        [InlineData(3, "Dich", "du", "du")]
        [InlineData(4, "The Eos", "the eos", "you")]
        public void FixCombatantNamePerLanguage(int languageId, string name, string expected, string you)
        {
            using (var services = Load(languageId))
            {
                var names = services.GetRequiredService<INameResource>();
                Assert.Equal(expected, names.FixCombatantName(name));
                Assert.Equal(you, names.You);
            }
        }

        /// <summary>
        /// The fixed form of a German pet name is what PetNames holds, so a fixed name is found in
        /// it.
        /// </summary>
        [Fact]
        public void GermanPetNamesMatchTheFixedName()
        {
            using (var services = Load(3))
            {
                var names = services.GetRequiredService<INameResource>();
                Assert.Contains(names.FixCombatantName("Mondstein-Karfunkel"), names.PetNames);
            }
        }

        /// <summary>
        /// One BNpcName id counts only as a pet, one as both pet and turret, and an unknown id as
        /// neither.
        /// </summary>
        [Theory]
        [InlineData(1398u, true, false)]
        [InlineData(3666u, true, true)]
        [InlineData(9999u, false, false)]
        public void PetsAndTurretsByBNpcNameId(uint bNpcNameId, bool isPet, bool isTurret)
        {
            using (var services = Load(1))
            {
                var names = services.GetRequiredService<INameResource>();
                Assert.Equal(isPet, names.IsPet(bNpcNameId));
                Assert.Equal(isTurret, names.IsTurret(bNpcNameId));
            }
        }

        /// <summary>
        /// An action with no specific category, such as TrueThrust, gets All.
        /// </summary>
        [Theory]
        [InlineData(ActionId.Attack, ActionCategory.AutoAttacks)]
        [InlineData(0xC8u, ActionCategory.LimitBreak)]
        [InlineData(0x322u, ActionCategory.Pet)]
        [InlineData(ActionId.Adloquium, ActionCategory.Healing)]
        [InlineData(ActionId.TrueThrust, ActionCategory.All)]
        public void ActionCategories(uint actionId, ActionCategory expected)
        {
            using (var services = Load(1))
            {
                Assert.Equal(expected, services.GetRequiredService<IActionList>().GetActionCategory(actionId));
            }
        }

        [Fact]
        public void DefinitionsReadFromTheAbilitiesXml()
        {
            using (var services = Load(1))
            {
                var definitions = services.GetRequiredService<IDefinitionRepository>();

                var vorpal = definitions.GetActionById(ActionId.VorpalThrust);
                // The potency depends on both arguments: 0 with false gives 100, 1 with true gives
                // 280.
                Assert.Equal(100, vorpal.GetDamagePotency(0, false));
                Assert.Equal(280, vorpal.GetDamagePotency(1, true));
                Assert.Null(vorpal.GetHealPotency(0));
                var adloquium = definitions.GetActionById(ActionId.Adloquium);
                Assert.True(adloquium.IsHeal && !adloquium.IsDamage);
                Assert.Equal(300, adloquium.GetHealPotency(0));
                // Unknown ids give null from both definition lookups rather than an empty
                // definition.
                Assert.Null(definitions.GetActionById(0x9999));

                var bio = definitions.GetStatusEffectById(StatusId.Bio);
                Assert.Equal(TimeProc.TickType.DOT, bio.TimeProc.Type);
                Assert.Equal(20, bio.TimeProc.Potency);
                Assert.Equal(10, bio.TimeProc.MaxTicks);
                Assert.Null(bio.DamageShield);

                var galvanize = definitions.GetStatusEffectById(0x129);
                // Status 0x129's shield is a percentage of healed HP, 125, and it has no tick
                // data.
                Assert.Equal(DamageShield.DamageShieldType.HealHpPercentage, galvanize.DamageShield.Type);
                Assert.Equal(125, galvanize.DamageShield.Amount);
                Assert.Null(galvanize.TimeProc);

                var litany = definitions.GetStatusEffectById(0x312).Multipliers.Single();
                Assert.Equal(Multiplier.MultiplierType.Crit, litany.Type);
                Assert.Equal(10, litany.Amount);

                var lanceCharge = definitions.GetStatusEffectById(0x748).PotencyEffects.Single();
                Assert.Equal(Potency.EffectType.DamageOnly, lanceCharge.Type);
                Assert.Equal(DamageType.All, lanceCharge.LimitToDamageType);
                Assert.Null(lanceCharge.AmountByte);
                Assert.Null(lanceCharge.LimitToZoneId);

                // Only status 0x59 is registered for the Damage reactive type, and none for
                // HealCast.
                Assert.Equal(new uint[] { 0x59 }, definitions.GetStatusIdsByReactiveProcType(ReactiveProc.ReactiveProcType.Damage));
                Assert.Empty(definitions.GetStatusIdsByReactiveProcType(ReactiveProc.ReactiveProcType.HealCast));
                Assert.Null(definitions.GetStatusEffectById(0x999));
            }
        }
    }
}
