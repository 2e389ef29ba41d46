/*
 * Collects the game's numeric status IDs as named uint constants, the status counterpart of
 * ActionId; each value must equal the number the game sends for that status.
 */
namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Game status IDs that the parser names in code.
    /// </summary>
    public static class StatusId
    {
        /// <summary>
        /// A shared name does not tie a status to an action: Pneuma is 2744 here and 24318 in
        /// ActionId. SacredSoilSelf, SacredSoilSelfNoRegen and SacredSoilGround are three separate
        /// IDs (299, 298, 1944), so a check for any of them must list each one.
        /// </summary>
        public const uint
            Echo = 42,
            Weakness = 43,
            BrinkOfDeath = 44,
            Medicated = 49,
            LifeSurge = 116,
            Bio = 179,
            Miasma = 180,
            Bio2 = 189,
            SacredSoilSelfNoRegen = 298,
            SacredSoilSelf = 299,
            Kassatsu = 497,
            TrickAttack = 638,
            CollectiveUnconsciousSelf = 848,
            Reassemble = 851,
            Wildfire = 861,
            WheelOfFortune = 956,
            Miasma3 = 1215,
            ChainStrategem = 1221,
            Higanbana = 1228,
            Kaiten = 1229,
            LogosBoost = 1656,
            Boost = 1716,
            OffGuard = 1717,
            StandardFinish = 1821,
            Improvisation = 1827,
            Bio3 = 1895,
            SacredSoilGround = 1944,
            BrutalShell = 1997,
            StandardFinishPartner = 2105,
            Tingling = 2492,
            DeathsDesign = 2586,
            CrestOfTimeBorrowed = 2597,
            CrestOfTimeReturned = 2598,
            Kardia = 2604,
            Kardion = 2605,
            Seraphism = 3884,
            // The IDs below could not be checked against game data here.
            Harmonized = 2125,
            ImprovisationSelf = 2695,
            Rekindle = 2704,
            UndyingFlame = 2706,
            BladeOfValor = 2721,
            Pneuma = 2744,
            PrimevalImpulse = 3881,
            EarthsResolve = 3897;
    }
}
