namespace FFXIV_ACT_Plugin.Config
{
    using System;

    /// <summary>
    /// Derives from EventArgs so one instance can be passed as the payload of ParseSettingsChanged.
    /// LanguageID: 1 EN, 2 FR, 3 DE, 4 JP, 6 KR; the default is English, which the lists also
    /// fall back to for an id they have no file for.
    /// </summary>
    public class ParseSettings : EventArgs
    {
        public int LanguageID = 1;
        public ParseFilterMode ParseFilter;
        public bool DisableCombinePets;
        public bool DisableDamageShield;
        public bool ShowRealDoTTicks;
        public bool SimulateIndividualDoTCrits;
    }

    public enum ParseFilterMode
    {
        All,
        PartyOnly,
        AllianceOnly
    }
}
