/*
 * Exception for a failed lookup, such as SimulateTicks' unknown target id.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse
{
	public class LookupException : ApplicationException
	{
		public LookupException(string Message)
			: base(Message)
		{
		}

		public string[] LineData { get; set; }
	}
}
