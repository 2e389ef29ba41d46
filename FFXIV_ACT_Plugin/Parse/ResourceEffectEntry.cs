/*
 * Signed resource change: Amount is the decoded magnitude, negated unless Increase is set.
 */
namespace FFXIV_ACT_Plugin.Parse
{
    public class ResourceEffectEntry : EffectEntry
	{
		public ResourceEffectEntry()
		{
		}

		public bool Increase { get; set; }

		public int Amount => ((Increase ? 1 : -1) * (Value + ((Flags2 & 0x40) != 0 ? Flags1 * 0x10000 : 0)));

		public string ActionName { get; set; }

		public ResourceType ResourceType { get; set; }
	}

}
