/*
 * Contract for messages that save and load themselves, with an optional ID header.
 */
using System.IO;

namespace CaldaNix.Internal.XDR
{
	public abstract class IMessage
	{
		public abstract void Save(BinaryWriter Stream);
		public abstract void Load(BinaryReader Stream);
		public abstract void SetSubMessageFlag(bool bSubMsgFlag);
		public abstract bool GetSubMessageFlag();
	}
}
