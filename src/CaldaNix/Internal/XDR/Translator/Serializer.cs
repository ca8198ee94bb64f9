/*
 * Static helpers that write and read values in network byte order. Multi-byte integers are
 * big-endian, and a string is a 4-byte big-endian byte count followed by the encoded bytes. Two
 * wrappers embed a message without its ID header.
 */
using System.IO;
using System.Net;
using System.Text;


namespace CaldaNix.Internal.XDR.Translator
{
	public sealed class Serializer
	{
		#region Serialize
		/// <summary>
		/// A bool or an sbyte is one byte and needs no byte-order change.
		/// </summary>
		public static void SaveBoolean(BinaryWriter stream, bool b)
		{
			stream.Write(b);
		}

		public static bool LoadBoolean(BinaryReader stream)
		{
			return stream.ReadBoolean();
		}
		public static void SaveSByte(BinaryWriter stream, sbyte b)
		{
			stream.Write(b);
		}

		public static sbyte LoadSByte(BinaryReader stream)
		{
			return stream.ReadSByte();
		}

		public static void SaveShort(BinaryWriter stream, short s)
		{
			stream.Write(IPAddress.HostToNetworkOrder(s));
		}

		public static short LoadShort(BinaryReader stream)
		{
			return IPAddress.NetworkToHostOrder(stream.ReadInt16());
		}

		public static void SaveInt(BinaryWriter stream, int n)
		{
			stream.Write(IPAddress.HostToNetworkOrder(n));
		}

		public static int LoadInt(BinaryReader stream)
		{
			return IPAddress.NetworkToHostOrder(stream.ReadInt32());
		}

		public static void SaveLong(BinaryWriter stream, long l)
		{
			stream.Write(IPAddress.HostToNetworkOrder(l));
		}

		public static long LoadLong(BinaryReader stream)
		{
			return IPAddress.NetworkToHostOrder(stream.ReadInt64());
		}

		public static void SaveString(BinaryWriter stream, string strValue, string encodingType)
		{
			// Null and empty both become four zero bytes, which LoadString turns back into null.
			if ((strValue == null) || (strValue.Length == 0))
			{
				stream.Write(0);
			}
			else
			{
				// encode
				if (encodingType.Length == 0)
				{
					stream.Write(IPAddress.HostToNetworkOrder(Encoding.Default.GetBytes(strValue).Length));
					stream.Write(Encoding.Default.GetBytes(strValue));
				}
				else
				{
					// The count is the encoded byte length, not the character count: 'é' in UTF-8
					// counts as 2 bytes.
					stream.Write(IPAddress.HostToNetworkOrder(Encoding.GetEncoding(encodingType).GetBytes(strValue).Length));
					stream.Write(Encoding.GetEncoding(encodingType).GetBytes(strValue));
				} // end if
			} // end if
		}

		public static string LoadString(BinaryReader stream, string encodingType)
		{
			int len = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			// A zero or negative count reads nothing further and yields null.
			if (len > 0)
			{
				byte[] byteBuf = stream.ReadBytes(len);
				if (encodingType.Length == 0)
					return Encoding.Default.GetString(byteBuf);
				return Encoding.GetEncoding(encodingType).GetString(byteBuf);
			}
			return null;
		}
		#endregion


		#region Message
		/// <summary>
		/// Writes Message without its ID header. The finally block restores the caller's flag even
		/// when Save throws.
		/// </summary>
		public static void SaveMessage(BinaryWriter stream, IMessage Message)
		{
			bool bOriginFlag = Message.GetSubMessageFlag();

			// save submessage flag true
			Message.SetSubMessageFlag(true);

			try
			{
				Message.Save(stream);
			}
			finally
			{
				// restore submesssage flag
				Message.SetSubMessageFlag(bOriginFlag);
			}
		}

		/// <summary>
		/// Reads Message without expecting an ID header. The flag is restored even if Load throws.
		/// </summary>
		public static void LoadMessage(BinaryReader stream, IMessage Message)
		{
			bool bOriginFlag = Message.GetSubMessageFlag();

			// save submessage flag true
			Message.SetSubMessageFlag(true);

			try
			{
				Message.Load(stream);
			}
			finally
			{
				// restore submesssage flag
				Message.SetSubMessageFlag(bOriginFlag);
			}
		}
		#endregion
	}
}
