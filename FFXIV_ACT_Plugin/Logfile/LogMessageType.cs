namespace FFXIV_ACT_Plugin.Logfile
{
    /// <summary>
    /// The type of a log line, written as a decimal number in its first field and shown as two hex
    /// digits. Types the parser does not list are numbered at or above Test, so it ignores them.
    /// </summary>
    public enum LogMessageType
    {
        LogLine = 0,
        ChangeZone = 1,
        ChangePrimaryPlayer = 2,
        AddCombatant = 3,
        RemoveCombatant = 4,
        PartyList = 5,
        StartsCasting = 6,
        ActionEffect = 7,
        AOEActionEffect = 8,
        CancelAbility = 9,
        NetworkDoT = 10,
        Death = 11,
        StatusAdd = 12,
        StatusRemove = 13,
        NetworkTargetIcon = 14,
        NetworkTargetMarker = 15,
        NetworkWaymarkMarker = 16,
        NetworkStatusList = 17,
        Directives = 18,
        Blacklist = 19,
        MapEffect = 20,
        FlyingText = 21,
        OutgoingAbility = 22,
        NetworkScreenCenter = 23,
        WaitingForFollowup = 24,
        NetworkTethers = 25,
        NetworkLimitBreak = 26,
        NetworkEffectResult = 27,
        NetworkActionSync = 28,
        NetworkUpdateHp = 29,
        Map = 30,
        SystemLogMessage = 31,
        Voice = 32,
        MachinaDebug = 33,
        EntityKill = 34,
        Debug = 35,

        Test = 240,
        JobGaugeGeneric = 241,
        NetworkTargetable = 242,
        StatusList3 = 243,
        StatusListForay3 = 244,
        PacketDump = 245,
        Error = 246,

        Unknown_251 = 251,
    }
}
