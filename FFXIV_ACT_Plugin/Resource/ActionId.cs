/*
 * Collects the game's numeric action IDs as named uint constants in one static class, so that code
 * can test an action ID against a name rather than a bare number. Nothing here reads or checks the
 * values; each must equal the number the game itself sends for that action.
 */
namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Game action IDs that the parser names in code.
    /// </summary>
    public static class ActionId
    {
        /// <summary>
        /// All names sit in one const declaration that ends in a single semicolon, so a new ID goes
        /// in as another comma-separated entry. Some names recur in StatusId with other numbers:
        /// Rekindle is 25830 here but 2704 there, so the class name decides which table is meant.
        /// </summary>
        public const uint
            Attack = 7,
            Shot = 8,
            Bootshine = 53,
            TrueThrust = 75,
            VorpalThrust = 78,
            Disembowel = 87,
            Fester = 181,
            Adloquium = 185,
            Succor = 186,
            Assassinate = 2246,
            Clemency = 3541,
            Broil = 3584,
            DeploymentTactics = 3585,
            AspectedBenefic = 3595,
            CollectiveUnconcious = 3613,
            ChaoticCyclone = 16463,
            InnerChaos = 16465,
            KaeshiHiganbana = 16484,
            KaeshiSetsugekka = 16486,
            Outburst = 16511,
            RuinScholar = 17869,
            Dosis = 24283,
            Phlegma = 24289,
            EukrasianDosis = 24293,
            Dyskrasia = 24297,
            Toxikon = 24304,
            DosisII = 24306,
            PhlegmaII = 24307,
            EukrasianDosisII = 24308,
            DosisIII = 24312,
            PhlegmaIII = 24313,
            EukrasianDosisIII = 24314,
            DyskrasiaII = 24315,
            ToxikonII = 24316,
            Pneuma = 24318,
            ArcaneCrest = 24404,
            PrimalRend = 25753,
            HeartOfCorundrum = 25758,
            OgiNamikiri = 25781,
            KaeshiNamikiri = 25782,
            Rekindle = 25830,
            FullMetalfield = 36982,
            // The IDs below could not be checked against game data here.
            ShadowOfTheDestroyer = 18487,
            OmegaJammer = 13129,
            Exhaust = 13130,
            Exhaust2 = 13131,
            HeatShock1 = 20297,
            HeatShock2 = 20298,
            ColdShock1 = 20299,
            ColdShock2 = 20300;
    }
}
