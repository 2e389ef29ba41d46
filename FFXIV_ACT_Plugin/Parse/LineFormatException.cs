/*
 * Exception for a malformed log line, carrying its split fields and the expected segment count.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse
{
	public class LineFormatException : ApplicationException
	{
		public LineFormatException(string Message)
			: base(Message)
		{
		}

		public string[] LineData { get; set; }
		public byte ExpectedSegmentCount { get; set; }
	}
}
