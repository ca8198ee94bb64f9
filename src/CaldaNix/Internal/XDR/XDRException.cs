/*
 * Thrown by message Load methods when the identifier does not match.
 */
using System;

namespace CaldaNix.Internal.XDR
{
	public class XDRException : Exception
	{
		public XDRException(string msg)
			: base(msg)
		{
		}
	}
}
