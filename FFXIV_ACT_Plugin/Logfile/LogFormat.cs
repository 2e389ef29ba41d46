/*
 * Builds the '|'-separated field text of each log line type from already decoded values, leaving
 * the type and time prefix to the writer. Every method passes its values through the shared Join,
 * which turns null into an empty field. Three fixed formatters are used: Id for eight-digit hex
 * ids, Hex for unpadded hex, and Float for invariant two-decimal numbers. The ActionEffect, DoT
 * and HP update layouts share one ten-field block for HP, MP, position and heading.
 */
using System.Globalization;
using System.Linq;

namespace FFXIV_ACT_Plugin.Logfile
{
    /// <summary>
    /// Writes the fields in the layouts the ParseStrategies read (see ILogFormat).
    /// </summary>
    public class LogFormat : ILogFormat
    {
        public string FormatNetworkCastMessage(uint casterId, string casterName, uint targetId, string targetName, uint actionId, string actionName, float castTime, float? posX, float? posY, float? posZ, float? heading)
        {
            // The cast time is a plain float, so it always prints with two decimals, while null
            // position values become empty fields.
            return Join(Id(casterId), casterName, Hex(actionId), actionName, Id(targetId), targetName, Float(castTime), Float(posX), Float(posY), Float(posZ), Float(heading));
        }

        public string FormatNetworkAbilityMessage(uint sourceId, string sourceName, uint actionId, string actionName, uint targetId, string targetName, ulong[] effects, uint? targetCurrentHp, uint? targetMaxHp, uint? targetCurrentMp, uint? targetMaxMp, float? targetPosX, float? targetPosY, float? targetPosZ, float? targetHeading, uint? sourceCurrentHp, uint? sourceMaxHp, uint? sourceCurrentMp, uint? sourceMaxMp, float? sourcePosX, float? sourcePosY, float? sourcePosZ, float? sourceHeading, uint sequence, int targetIndex)
        {
            // Each 64-bit effect entry is split into its low and high 32 bits, both in unpadded
            // hex: 0x0000001A00030003 becomes 30003|1A. The layout assumes eight entries; any
            // other count shifts every later field, and an empty array gives one empty field.
            string entries = string.Join("|", effects.Select(e => Hex((uint)e) + "|" + Hex((uint)(e >> 32))));
            return Join(Id(sourceId), sourceName, Hex(actionId), actionName, Id(targetId), targetName, entries,
                HpBlock(targetCurrentHp, targetMaxHp, targetCurrentMp, targetMaxMp, targetPosX, targetPosY, targetPosZ, targetHeading),
                HpBlock(sourceCurrentHp, sourceMaxHp, sourceCurrentMp, sourceMaxMp, sourcePosX, sourcePosY, sourcePosZ, sourceHeading),
                Id(sequence), targetIndex.ToString(CultureInfo.InvariantCulture));
        }

        public string FormatNetworkDoTMessage(uint targetId, string targetName, bool isHeal, uint statusId, uint amount, uint? targetCurrentHp, uint? targetMaxHp, uint? targetCurrentMp, uint? targetMaxMp, float? targetPosX, float? targetPosY, float? targetPosZ, float? targetHeading, uint sourceId, string sourceName, uint param4, uint? sourceCurrentHp, uint? sourceMaxHp, uint? sourceCurrentMp, uint? sourceMaxMp, float? sourcePosX, float? sourcePosY, float? sourcePosZ, float? sourceHeading)
        {
            return Join(Id(targetId), targetName, isHeal ? "HoT" : "DoT", Hex(statusId), Hex(amount),
                HpBlock(targetCurrentHp, targetMaxHp, targetCurrentMp, targetMaxMp, targetPosX, targetPosY, targetPosZ, targetHeading),
                Id(sourceId), sourceName, Hex(param4),
                HpBlock(sourceCurrentHp, sourceMaxHp, sourceCurrentMp, sourceMaxMp, sourcePosX, sourcePosY, sourcePosZ, sourceHeading));
        }

        public string FormatNetworkCancelMessage(uint actorId, string actorName, uint actionId, string actionName, bool cancelled, bool interrupted)
        {
            // When both flags are set, Cancelled is written; with neither, the field is empty but
            // still present.
            return Join(Id(actorId), actorName, Hex(actionId), actionName, cancelled ? "Cancelled" : interrupted ? "Interrupted" : "");
        }

        public string FormatNetworkDeathMessage(uint targetId, string targetName, uint sourceId, string sourceName)
        {
            return Join(Id(targetId), targetName, Id(sourceId), sourceName);
        }

        public string FormatNetworkTargetIconMessage(uint actorId, string actorName, uint unknown1, uint unknown2, uint param1, uint param2, uint param3, uint param4)
        {
            return Join(Id(actorId), actorName, Hex(unknown1), Hex(unknown2), Hex(param1), Hex(param2), Hex(param3), Hex(param4));
        }

        public string FormatNetworkTargettableMessage(uint actorId, string actorName, uint sourceId, string sourceName, byte targetable)
        {
            // The targetable byte is always two hex digits, so 1 becomes 01.
            return Join(Id(actorId), actorName, Id(sourceId), sourceName, targetable.ToString("X2"));
        }

        public string FormatNetworkTetherMessage(uint actorId, string actorName, uint otherId, string otherName, uint unknown1, uint param1, uint param2, uint param3, uint param4, uint unknown2)
        {
            return Join(Id(actorId), actorName, Id(otherId), otherName, Hex(unknown1), Hex(param1), Hex(param2), Hex(param3), Hex(param4), Hex(unknown2));
        }

        public string FormatNetworkLimitBreakMessage(byte bars, ushort amount)
        {
            // The amount comes first as four hex digits, then bars in decimal: amount 10000 with 3
            // bars gives 2710|3.
            return Join(amount.ToString("X4"), bars.ToString(CultureInfo.InvariantCulture));
        }

        public string FormatUIntArray(uint[] values)
        {
            // An empty array gives an empty string.
            return string.Join("|", values.Select(Hex));
        }

        public string FormatStatusListMessage(uint actorId, string actorName, uint jobLevels, uint currentHp, uint maxHp, uint currentMp, uint maxMp, uint damageShield, float? posX, float? posY, float? posZ, float? heading, uint[] statusValues)
        {
            // HP, MP and shield are boxed uints, so Join prints them in decimal. An empty status
            // array still adds one trailing empty field.
            return Join(Id(actorId), actorName, Hex(jobLevels), currentHp, maxHp, currentMp, maxMp, damageShield, Float(posX), Float(posY), Float(posZ), Float(heading), FormatUIntArray(statusValues));
        }

        public string FormatStatusListMessage3(uint actorId, string actorName, uint[] statusValues)
        {
            return Join(Id(actorId), actorName, FormatUIntArray(statusValues));
        }

        public string FormatEffectResultMessage(uint actorId, string actorName, uint sequence, uint currentHp, uint? maxHp, uint? currentMp, uint? maxMp, uint? damageShield, float? posX, float? posY, float? posZ, float? heading, uint[] effectValues)
        {
            // A null max HP, MP or shield boxes to null and comes out as an empty field.
            string line = Join(Id(actorId), actorName, Id(sequence), currentHp, maxHp, currentMp, maxMp, damageShield, Float(posX), Float(posY), Float(posZ), Float(heading));
            // Unlike the status list, no separator is added when there are no effect values, so
            // the line ends at the heading.
            return effectValues.Length == 0 ? line : line + "|" + FormatUIntArray(effectValues);
        }

        public string FormatUpdateHpMpTp(uint actorId, string actorName, uint currentHp, uint? maxHp, uint currentMp, uint? maxMp, float? posX, float? posY, float? posZ, float? heading)
        {
            return Join(Id(actorId), actorName, HpBlock(currentHp, maxHp, currentMp, maxMp, posX, posY, posZ, heading));
        }

        public string FormatChangeZoneMessage(uint zoneId, string zoneName)
        {
            return Join(Hex(zoneId), zoneName);
        }

        public string FormatChangePrimaryPlayerMessage(uint playerId, string playerName)
        {
            return Join(Id(playerId), playerName);
        }

        public string FormatCombatantMessage(uint id, string name, byte job, byte level, uint ownerId, ushort worldId, string worldName, uint bnpcNameId, uint bnpcId, uint currentHp, uint maxHp, uint currentMp, uint maxMp)
        {
            // The job, level and world id widen to uint for Hex, so a level of 90 prints as 5A.
            // The BNpc ids and HP values go through Join and print in decimal.
            return Join(Id(id), name, Hex(job), Hex(level), Id(ownerId), Hex(worldId), worldName, bnpcNameId, bnpcId, currentHp, maxHp, currentMp, maxMp);
        }

        public string FormatPartyListMessage(int partySize, uint[] memberIds)
        {
            // With no member ids only the size is written, with no trailing separator.
            return memberIds.Length == 0 ? Join(partySize) : Join(partySize, string.Join("|", memberIds.Select(Id)));
        }

        public string FormatChatLogMessage(uint eventType, string speaker, string text)
        {
            // The event type is padded to four hex digits, so 0x39 becomes 0039.
            return Join(eventType.ToString("X4"), speaker, text);
        }

        /// <summary>
        /// Ten fields: HP, max HP, MP, max MP, two TP fields (not known, left empty), position and
        /// heading.
        /// </summary>
        private static string HpBlock(uint? currentHp, uint? maxHp, uint? currentMp, uint? maxMp, float? posX, float? posY, float? posZ, float? heading)
        {
            // The two TP fields are always empty strings, keeping the block at ten fields.
            return Join(currentHp, maxHp, currentMp, maxMp, "", "", Float(posX), Float(posY), Float(posZ), Float(heading));
        }

        /// <summary>
        /// Each field is turned into text with its plain ToString, so values that need a set format
        /// must be formatted before they reach Join.
        /// </summary>
        private static string Join(params object[] fields) => string.Join("|", fields.Select(f => f?.ToString() ?? ""));

        /// <summary>
        /// Pads to eight digits, so 0x1234 becomes 00001234.
        /// </summary>
        private static string Id(uint id) => id.ToString("X8");

        /// <summary>
        /// No padding: 0x1234 becomes 1234 and 0 becomes 0.
        /// </summary>
        private static string Hex(uint value) => value.ToString("X");

        /// <summary>
        /// Returns null for null, which Join turns into an empty field. Values are rounded to two
        /// decimals with a '.' separator, so 100.456 gives 100.46.
        /// </summary>
        private static string Float(float? value) => value?.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
