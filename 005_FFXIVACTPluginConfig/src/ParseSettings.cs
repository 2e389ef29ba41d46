namespace FFXIV_ACT_Plugin.Config
{
    using System;

    /// <summary>
    /// Derives from EventArgs so one instance can be passed as the payload of ParseSettingsChanged.
    /// A LanguageID with no list of its own (0 included) falls back to English.
    /// </summary>
    public class ParseSettings : EventArgs
    {
        public int LanguageID;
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
