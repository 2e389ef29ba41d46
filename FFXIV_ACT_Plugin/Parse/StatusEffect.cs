/*
 * Records one status instance: who applied it, when, its duration, raw parameter and optional
 * effect bytes. It also links the status definition, any simulated damage and the applying
 * ActionEffect.
 */
using System;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse
{
    public class StatusEffect
	{
		public DateTime Timestamp { get; set; }

		public uint SourceId { get; set; }

		public uint StatusId { get; set; }

		public double Duration { get; set; }

		public ushort Param1 { get; set; }

		public byte? EffectByte0 { get; set; }

		public byte? EffectByte1 { get; set; }

		public byte? EffectByte2 { get; set; }

		public StatusEffect()
		{
		}

		/// <summary>
		/// The full qualification is needed because inside this class the bare name StatusEffect
		/// refers to the class itself.
		/// </summary>
		public Resource.Definitions.StatusEffect Definition { get; set; }

		/// <summary>
		/// Entry connected to this status effect.
		/// </summary>
		public SimulatedDamageState SimulatedDamage { get; set; }

		public ActionEffect ActionEffect { get; set; }
		public DateTime AppliedTimestamp { get; set; }
	}
}
