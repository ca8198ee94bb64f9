/*
 * Defines three message classes that write and read their public fields as a fixed sequence of
 * values through Serializer. Save may write the class's nMsgID as a big-endian 4-byte header
 * before the fields, and Load may read and check that header before reading the fields back in the
 * same order. The private sub-message flag decides whether the header is present. It starts false,
 * so a standalone message carries its ID. Serializer.SaveMessage and LoadMessage set it to true
 * for the length of one call, so a message nested inside another is written without a header. The
 * field order in Save and Load is the wire format, so the two lists must change together.
 */
namespace CaldaNix.Internal.Protocol
{
/// <summary>
/// Holds thirteen strings and one int. On the wire, osNo is a 4-byte big-endian int between
/// countryCode and protocolVersion, and every other field is a length-prefixed UTF-8 string.
/// </summary>
public sealed class ToastLoginReqBiData : CaldaNix.Internal.XDR.IMessage
	{

		/// <summary>
		/// Written as the header and compared in Load, which accepts only a stream whose first int
		/// equals this value.
		/// </summary>
		public const int nMsgID = 183804714;
		/// <summary>
		/// When true, Save and Load both skip the ID header. A writer and a reader must agree on
		/// it, or the reader takes the 4 header bytes as the first field's value or length.
		/// </summary>
		private bool bSubMessageFlag;

		/// <summary>
		/// A null or empty string is saved as a zero length and loaded back as null, so an empty
		/// field reads as null after a round trip.
		/// </summary>
		public string gameClientVersion;
		public string marketCode;
		public string hspVersion;
		public string networkingType;
		public string deviceOS;
		public string deviceModel;
		public string telecom;
		public string clientIP;
		public string countryCode;
		public int osNo;
		public string protocolVersion;
		public string deviceIdentifier;
		public string gameUUID;
		public string reserved;

		public ToastLoginReqBiData()
		{
			bSubMessageFlag = false;
		}

		public override void Save(System.IO.BinaryWriter stream)
		{
			if (!bSubMessageFlag) {
				// Reversed to big-endian on little-endian hosts, the same format
				// Serializer.SaveInt uses.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
			}
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, gameClientVersion, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, marketCode, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, hspVersion, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, networkingType, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, deviceOS, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, deviceModel, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, telecom, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, clientIP, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, countryCode, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveInt(stream, osNo);
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, protocolVersion, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, deviceIdentifier, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, gameUUID, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, reserved, "utf-8");
		}

		public override void Load(System.IO.BinaryReader stream)
		{
			if (!bSubMessageFlag) {
				// Consumes 4 bytes. On a mismatch it throws before any field is assigned, so the
				// object keeps its earlier field values.
				int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				if (nMsgID != id) {
					throw new CaldaNix.Internal.XDR.XDRException("ToastLoginReqBiData.Load() - Invalid message identifier");
				}
			}
			gameClientVersion = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			marketCode = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			hspVersion = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			networkingType = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			deviceOS = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			deviceModel = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			telecom = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			clientIP = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			countryCode = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			osNo = CaldaNix.Internal.XDR.Translator.Serializer.LoadInt(stream);
			protocolVersion = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			deviceIdentifier = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			gameUUID = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			reserved = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
		}

		/// <summary>
		/// SaveMessage and LoadMessage call this to embed the message without its header, and they
		/// restore the previous value afterwards.
		/// </summary>
		public override void SetSubMessageFlag(bool bSubMessageFlag)
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}

		public override bool GetSubMessageFlag()
		{
			return bSubMessageFlag;
		}
	}
	/// <summary>
	/// Starts with a 4-byte version int, and carries tokenExpireTime as an 8-byte value just before
	/// reserved. The rest are length-prefixed UTF-8 strings.
	/// </summary>
	public sealed class ToastLoginReqOAuthData : CaldaNix.Internal.XDR.IMessage
	{

		public const int nMsgID = 85725946;
		private bool bSubMessageFlag;

		public int version;
		public string verifier;
		public string consumerKey;
		public string nonce;
		public string signatureMethod;
		public string signature;
		public string token;
		public string timestamp;
		public string tokenSecret;
		public string consumerKeySecret;
		public string refreshToken;
		/// <summary>
		/// Written by SaveLong as 8 big-endian bytes.
		/// </summary>
		public long tokenExpireTime;
		public string reserved;

		public ToastLoginReqOAuthData()
		{
			bSubMessageFlag = false;
		}

		public override void Save(System.IO.BinaryWriter stream)
		{
			if (!bSubMessageFlag) {
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
			}
			CaldaNix.Internal.XDR.Translator.Serializer.SaveInt(stream, version);
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, verifier, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, consumerKey, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, nonce, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, signatureMethod, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, signature, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, token, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, timestamp, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, tokenSecret, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, consumerKeySecret, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, refreshToken, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveLong(stream, tokenExpireTime);
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, reserved, "utf-8");
		}

		public override void Load(System.IO.BinaryReader stream)
		{
			if (!bSubMessageFlag) {
				// As in the other classes, the identifier is checked before any field is read, and
				// a mismatch throws XDRException.
				int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				if (nMsgID != id) {
					throw new CaldaNix.Internal.XDR.XDRException("ToastLoginReqOAuthData.Load() - Invalid message identifier");
				}
			}
			version = CaldaNix.Internal.XDR.Translator.Serializer.LoadInt(stream);
			verifier = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			consumerKey = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			nonce = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			signatureMethod = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			signature = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			token = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			timestamp = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			tokenSecret = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			consumerKeySecret = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			refreshToken = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			tokenExpireTime = CaldaNix.Internal.XDR.Translator.Serializer.LoadLong(stream);
			reserved = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
		}

		public override void SetSubMessageFlag(bool bSubMessageFlag)
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}

		public override bool GetSubMessageFlag()
		{
			return bSubMessageFlag;
		}
	}
	/// <summary>
	/// Five length-prefixed UTF-8 strings follow the optional header, with no numeric fields.
	/// </summary>
	public sealed class ToastLoginReqOAuthProfile : CaldaNix.Internal.XDR.IMessage
	{

		public const int nMsgID = 89094714;
		private bool bSubMessageFlag;

		public string nickname;
		public string profileImageURL;
		public string userID;
		public string hashedTalkUserID;
		public string reserved;

		public ToastLoginReqOAuthProfile()
		{
			bSubMessageFlag = false;
		}

		public override void Save(System.IO.BinaryWriter stream)
		{
			if (!bSubMessageFlag) {
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
			}
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, nickname, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, profileImageURL, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, userID, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, hashedTalkUserID, "utf-8");
			CaldaNix.Internal.XDR.Translator.Serializer.SaveString(stream, reserved, "utf-8");
		}

		public override void Load(System.IO.BinaryReader stream)
		{
			// With the flag set by LoadMessage, reading starts directly at nickname's length
			// prefix.
			if (!bSubMessageFlag) {
				int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				if (nMsgID != id) {
					throw new CaldaNix.Internal.XDR.XDRException("ToastLoginReqOAuthProfile.Load() - Invalid message identifier");
				}
			}
			nickname = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			profileImageURL = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			userID = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			hashedTalkUserID = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
			reserved = CaldaNix.Internal.XDR.Translator.Serializer.LoadString(stream, "utf-8");
		}

		public override void SetSubMessageFlag(bool bSubMessageFlag)
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}

		public override bool GetSubMessageFlag()
		{
			return bSubMessageFlag;
		}
	}
}
