/*
 * Flattens an exception chain into text, each message followed by its stack lines and indented one
 * tab deeper per inner level.
 */
using System;
using System.Linq;
using System.Text;

namespace GalsaNia.Core.Util
{
	public static class ExceptionExtensions
	{
		public static string GetFormatted(this Exception e)
		{
			StringBuilder sb = new StringBuilder();
			Exception curr = e;
			int depth = 0;
			while (curr != null)
			{
				sb.Append(new string('\t', depth)).AppendLine (curr.Message);
				if (curr.StackTrace != null)
				{
					// Splitting on both CR and LF leaves empty pieces between CRLF pairs, and
					// those are dropped.
					var stackLines = curr.StackTrace.Split('\n', '\r').Where(each => !String.IsNullOrEmpty(each));
					foreach (var stackLine in stackLines)
						sb.Append(new string('\t', depth)).AppendLine (stackLine);
				}
				curr = curr.InnerException;
				depth++;
			}
			return sb.ToString();
		}
	}
}
