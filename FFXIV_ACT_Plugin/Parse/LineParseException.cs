/*
 * Exception for a log line that failed parsing, with its fields.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse
{
	public class LineParseException : ApplicationException
	{
		public LineParseException(string Message)
			: base(Message)
		{
		}

		public string[] LineData { get; set; }
	}
}
