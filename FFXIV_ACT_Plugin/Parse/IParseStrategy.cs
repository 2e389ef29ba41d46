/*
 * Declares the parse-side contracts and code tables. The interfaces cover line parsing, combat
 * reporting, DoT simulation, deferred events and potency status application, and the enums cover
 * effect entry kinds, resource and swing kinds, and jobs. None of them holds logic; they fix the
 * calls and arguments other parts pass around alongside EnvironmentState.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse
{
    public interface IParseStrategy
    {
        /// <summary>
        /// Receives one line already split into fields, together with its timestamp; it returns
        /// nothing, so any outcome has to be written through the state it is given.
        /// </summary>
        void Parse(EnvironmentState state, DateTime timestamp, string[] data);
    }

    /// <summary>
    /// Backed by byte, so a raw effect-kind byte casts straight to it; codes are not contiguous,
    /// and a code with no member here still casts to an unnamed value rather than failing.
    /// </summary>
    public enum EffectEntryType : byte
    {
        Nothing = 0x00,
        Miss = 0x01,
        FullResist = 0x02,
        Damage = 0x03,
        Heal = 0x04,
        BlockedDamage = 0x05,
        ParriedDamage = 0x06,
        Invulnerable = 0x07,
        NoEffectText = 0x08,
        Unknown_9 = 0x09,
        MpLoss = 0x0a,
        MpGain = 0x0b,
        TpLoss = 0x0c,
        TpGain = 0x0d,
        ApplyStatusEffectTarget = 0x0e,
        ApplyStatusEffectSource = 0x0f,
        RecoveredFromStatusEffect = 0x10,
        LoseStatusEffectTarget = 0x11,
        LoseStatusEffectSource = 0x12,
        Unknown_13 = 0x13,
        StatusNoEffect = 0x14,
        /// <summary>
        /// Codes 0x15 to 0x17 have no member.
        /// </summary>
        ThreatPosition = 0x18,
        EnmityAmountUp = 0x19,
        EnmityAmountDown = 0x1a,
        StartActionCombo = 0x1b,
        Unknown_1d = 0x1d,
        Unknown_20 = 0x20,
        Knockback = 0x21,
        Unknown_22 = 0x22,
        Unknown_27 = 0x27,
        Mount = 0x28,
        Unknown_2d = 0x2d,
        unknown_30 = 0x30,
        unknown_31 = 0x31,
        Unknown_32 = 0x32,
        Unknown_33 = 0x33,
        Unknown_34 = 0x34,
        FullResistStatus = 0x37,
        Unknown_38 = 0x38,
        Unknown_39 = 0x39,
        VFX = 0x3b,
        Gauge = 0x3c,
        Unknown_3d = 0x3d,
        Unknown_3e = 0x3e,
        Unknown_40 = 0x40,
        Unknown_42 = 0x42,
        Unknown_46 = 0x46,
        Unknown_47 = 0x47,
        Unknown_48 = 0x48,
        Unknown_49 = 0x49,
        Partial_Invulnerable = 0x4A,
        Interrupt = 0x4B,
        Unknown_4c = 0x4C,
    }

    /// <summary>
    /// Values start at 1, so default(ResourceType), which is 0, matches no member.
    /// </summary>
    public enum ResourceType : int
    {
        Threat = 1,
        Power = 2,
    }

    /// <summary>
    /// Values run without gaps from 0 to 12, so default(SwingType) is Autoattack.
    /// </summary>
    public enum SwingType : int
    {
        Autoattack = 0,
        Action = 1,
        Damage = 2,
        DoT = 3,
        Healing = 4,
        HoT = 5,
        PowerDrain = 6,
        PowerHealing = 7,
        Status = 8,
        Dispel = 9,
        Threat = 10,
        DamageShield = 11,
        Death = 12,
    }

    /// <summary>
    /// Sink for parsed results: the Add methods take the shared state and the event timestamp, and
    /// all but AddDamageShieldEntry also take source and target ids.
    /// </summary>
    public interface IReportCombatData
    {
        void AddDamageEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, DamageEffectEntry entry);
        void AddHealEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, HealEffectEntry entry);
        void AddDeathEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId);
        /// <summary>
        /// The three extra bytes are nullable, so a caller can pass null when a status carries no
        /// extra data.
        /// </summary>
        void AddStatusEffect(EnvironmentState state, DateTime timestamp, string statusName, uint sourceId, uint targetId, double Duration, ushort param, byte? extraByte0, byte? extraByte1, byte? extraByte2);
        void AddCancelEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, string actionName, string cancelType, bool isHeal, bool isDamage);
        /// <summary>
        /// One method serves both kinds of tick entry; isHoT tells heal-over-time from
        /// damage-over-time.
        /// </summary>
        void AddDoTEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, DoTEffectEntry entry, bool isHoT);
        void AddActionEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, string actionName);
        void ChangeTerritory(string territoryName);
        void StopCombat(bool actExport);
        void AddDamageShieldEntry(EnvironmentState state, DateTime timestamp, DamageShieldEntry shieldEntry);
        void AddResourceEntry(EnvironmentState state, DateTime timestamp, uint sourceId, uint targetId, ResourceEffectEntry resourceEntry);
        void EchoCommand(string command);
    }

    public interface IDoTSimulator
    {
        void CreateSimulatedDamageState(EnvironmentState state, StatusEffect status, CombatantState target);
        /// <summary>
        /// Takes the tick amount and the target's current and maximum HP along with the status and
        /// source, and isHoT again separates heal ticks from damage ticks.
        /// </summary>
        void ProcessTick(EnvironmentState state, DateTime timestamp, bool isHoT, uint targetId, uint statusId, uint amount, uint targetCurrentHp, uint targetMaxHp, uint sourceId);
        void ProcessPneumaTick(EnvironmentState state, DateTime timestamp, uint actionId, uint sourceId);
        void ProcessRemovedDeferredTick(EnvironmentState state, DateTime timestamp, DeferredEvent deferredEvent);
    }

    public interface IDeferredEventProcessor
    {
        /// <summary>
        /// Process takes only state and time, while ProcessEvent below handles a single deferred
        /// event for a single combatant.
        /// </summary>
        void Process(EnvironmentState state, DateTime timestamp);
        void ProcessEvent(EnvironmentState state, CombatantState combatant, DeferredEvent evt);
    }

    /// <summary>
    /// Byte codes run without gaps from Adv at 0x00 to Bst at 0x2B.
    /// </summary>
    public enum Job : byte
    {
        Adv = 0x00,
        Gla = 0x01,
        Pgl = 0x02,
        Mrd = 0x03,
        Lnc = 0x04,
        Arc = 0x05,
        Cnj = 0x06,
        Thm = 0x07,
        Crp = 0x08,
        Bsm = 0x09,
        Arm = 0x0a,
        Gsm = 0x0b,
        Ltw = 0x0c,
        Wvr = 0x0d,
        Alc = 0x0e,
        Cul = 0x0f,
        Min = 0x10,
        Btn = 0x11,
        Fsh = 0x12,
        Pld = 0x13,
        Mnk = 0x14,
        War = 0x15,
        Drg = 0x16,
        Brd = 0x17,
        Whm = 0x18,
        Blm = 0x19,
        Acn = 0x1a,
        Smn = 0x1b,
        Sch = 0x1c,
        Rog = 0x1d,
        Nin = 0x1e,
        Mch = 0x1f,
        Drk = 0x20,
        Ast = 0x21,
        Sam = 0x22,
        Rdm = 0x23,
        Blu = 0x24,
        Gnb = 0x25,
        Dnc = 0x26,
        Rpr = 0x27,
        Sge = 0x28,
        Vpr = 0x29,
        Pct = 0x2A,
        Bst = 0x2B,
    }

    /// <summary>
    /// IsHeal and DamageType are read-only, while the action name, potency values, crit and
    /// direct-hit totals and their status-list strings can all be set by whoever applies statuses.
    /// </summary>
    public interface IEffectAppliable
    {
        bool IsHeal { get; }
        Resource.DamageType DamageType { get; }

        string ActionName { get; set; }
        double CalculatedPotencyMultiplier { get; set; }

        string AppliedStatusEffects { get; set; }
        double CalculatedPotency { get; set; }
        double AppliedPotencyMultiplier { get; set; }

        string AppliedCritStatusList { get; set; }
        double CritBuffAmount { get; set; }
        string AppliedDirectHitStatusList { get; set; }
        double DirectHitBuffs { get; set; }
        double CalculatedDirectHitRate { get; set; }
    }

    public interface IPotencyStatusApplication
    {
        /// <summary>
        /// Takes both combatants' states along with the zone, the action and echoPercent, and works
        /// through IEffectAppliable, so any entry type implementing it can be passed.
        /// </summary>
        void ApplyStatusEffects(DateTime timestamp, CombatantState sourceState, CombatantState targetState, IEffectAppliable entry, uint zoneId, uint actionId, byte echoPercent);
    }
}
