/*
 * Carries one boolean through an event; it is set only in the constructor.
 */
using System;

namespace FFXIV_ACT_Plugin
{
	public class BoolEventArgs : EventArgs
	{
		public BoolEventArgs(bool boolValue)
		{
			this.BoolValue = boolValue;
		}

		public bool BoolValue
		{
			get;
			private set;
		}
	}
}
