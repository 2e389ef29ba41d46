namespace FFXIV_ACT_Plugin.Logfile
{
    /// <summary>
    /// Turns the values of a game message into the fields of its log line, joined by '|'. Ids are
    /// hexadecimal, HP and MP decimal, positions with two decimals; an unknown value (null) is an
    /// empty field. The log writer puts the type and time in front (fields 0 and 1), so the first
    /// field written here is field 2 for the parser.
    /// </summary>
    public interface ILogFormat
    {
        /// <summary>
        /// StartsCasting: 2 caster id, 3 name, 4 action id, 5 action name, 6 target id, 7 name,
        /// 8 cast time, 9-12 caster position and heading.
        /// </summary>
        string FormatNetworkCastMessage(uint casterId, string casterName, uint targetId, string targetName, uint actionId, string actionName, float castTime, float? posX, float? posY, float? posZ, float? heading);

        /// <summary>
        /// ActionEffect/AOEActionEffect: 2 source id, 3 name, 4 action id, 5 action name, 6 target
        /// id, 7 name, 8-23 the eight effect entries as pairs of hex words (low, high), 24-33 the
        /// target's HP, max HP, MP, max MP, two TP fields, position and heading, 34-43 the same for
        /// the source, 44 sequence, 45 target index (decimal).
        /// </summary>
        string FormatNetworkAbilityMessage(uint sourceId, string sourceName, uint actionId, string actionName, uint targetId, string targetName, ulong[] effects, uint? targetCurrentHp, uint? targetMaxHp, uint? targetCurrentMp, uint? targetMaxMp, float? targetPosX, float? targetPosY, float? targetPosZ, float? targetHeading, uint? sourceCurrentHp, uint? sourceMaxHp, uint? sourceCurrentMp, uint? sourceMaxMp, float? sourcePosX, float? sourcePosY, float? sourcePosZ, float? sourceHeading, uint sequence, int targetIndex);

        /// <summary>
        /// NetworkDoT: 2 target id, 3 name, 4 "HoT" or "DoT", 5 status id, 6 amount (hex), 7-16 the
        /// target's HP block, 17 source id, 18 name, 19 the message's fourth parameter, 20-29 the
        /// source's HP block.
        /// </summary>
        string FormatNetworkDoTMessage(uint targetId, string targetName, bool isHeal, uint statusId, uint amount, uint? targetCurrentHp, uint? targetMaxHp, uint? targetCurrentMp, uint? targetMaxMp, float? targetPosX, float? targetPosY, float? targetPosZ, float? targetHeading, uint sourceId, string sourceName, uint param4, uint? sourceCurrentHp, uint? sourceMaxHp, uint? sourceCurrentMp, uint? sourceMaxMp, float? sourcePosX, float? sourcePosY, float? sourcePosZ, float? sourceHeading);

        /// <summary>
        /// CancelAbility: 2 actor id, 3 name, 4 action id, 5 action name, 6 "Cancelled",
        /// "Interrupted" or empty.
        /// </summary>
        string FormatNetworkCancelMessage(uint actorId, string actorName, uint actionId, string actionName, bool cancelled, bool interrupted);

        /// <summary>
        /// Death: 2 target id, 3 name, 4 source id, 5 name.
        /// </summary>
        string FormatNetworkDeathMessage(uint targetId, string targetName, uint sourceId, string sourceName);

        string FormatNetworkTargetIconMessage(uint actorId, string actorName, uint unknown1, uint unknown2, uint param1, uint param2, uint param3, uint param4);

        string FormatNetworkTargettableMessage(uint actorId, string actorName, uint sourceId, string sourceName, byte targetable);

        string FormatNetworkTetherMessage(uint actorId, string actorName, uint otherId, string otherName, uint unknown1, uint param1, uint param2, uint param3, uint param4, uint unknown2);

        string FormatNetworkLimitBreakMessage(byte bars, ushort amount);

        /// <summary>
        /// Each value in hex, in the given order.
        /// </summary>
        string FormatUIntArray(uint[] values);

        /// <summary>
        /// NetworkStatusList: 2 actor id, 3 name, 4 job and levels, 5 HP, 6 max HP, 7 MP, 8 max MP,
        /// 9 damage shield, 10-13 position and heading, then each status value in hex.
        /// </summary>
        string FormatStatusListMessage(uint actorId, string actorName, uint jobLevels, uint currentHp, uint maxHp, uint currentMp, uint maxMp, uint damageShield, float? posX, float? posY, float? posZ, float? heading, uint[] statusValues);

        string FormatStatusListMessage3(uint actorId, string actorName, uint[] statusValues);

        /// <summary>
        /// NetworkEffectResult: 2 actor id, 3 name, 4 sequence, 5 HP, 6 max HP, 7 MP, 8 max MP,
        /// 9 damage shield, 10-13 position and heading, then each effect value in hex.
        /// </summary>
        string FormatEffectResultMessage(uint actorId, string actorName, uint sequence, uint currentHp, uint? maxHp, uint? currentMp, uint? maxMp, uint? damageShield, float? posX, float? posY, float? posZ, float? heading, uint[] effectValues);

        /// <summary>
        /// NetworkUpdateHp: 2 actor id, 3 name, 4-13 the actor's HP block.
        /// </summary>
        string FormatUpdateHpMpTp(uint actorId, string actorName, uint currentHp, uint? maxHp, uint currentMp, uint? maxMp, float? posX, float? posY, float? posZ, float? heading);

        /// <summary>
        /// ChangeZone: 2 zone id, 3 zone name.
        /// </summary>
        string FormatChangeZoneMessage(uint zoneId, string zoneName);

        /// <summary>
        /// ChangePrimaryPlayer: 2 player id, 3 name.
        /// </summary>
        string FormatChangePrimaryPlayerMessage(uint playerId, string playerName);

        /// <summary>
        /// AddCombatant/RemoveCombatant: 2 id, 3 name, 4 job, 5 level, 6 owner id, 7 world id (all
        /// hex), 8 world name, 9 BNpcName id, 10 BNpc id, 11 HP, 12 max HP, 13 MP, 14 max MP (all
        /// decimal).
        /// </summary>
        string FormatCombatantMessage(uint id, string name, byte job, byte level, uint ownerId, ushort worldId, string worldName, uint bnpcNameId, uint bnpcId, uint currentHp, uint maxHp, uint currentMp, uint maxMp);

        /// <summary>
        /// PartyList: 2 party size (decimal), then each member id, the party's first.
        /// </summary>
        string FormatPartyListMessage(int partySize, uint[] memberIds);

        /// <summary>
        /// LogLine: 2 event type (four hex digits), 3 speaker, 4 text.
        /// </summary>
        string FormatChatLogMessage(uint eventType, string speaker, string text);
    }
}
