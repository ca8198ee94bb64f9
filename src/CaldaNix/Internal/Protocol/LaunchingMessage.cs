using System.IO;
using CaldaNix.Internal.XDR.Translator;

namespace CaldaNix.Internal.Protocol
{
	/// <summary>
	/// The launch server's launching-info call in XDR. The request is the transaction id and the
	/// query; the answer is the transaction id, the server's result code and the JSON.
	/// </summary>
	internal class LaunchingMessage
	{
		private long transactionId;

		public LaunchingMessage(long handle)
		{
			transactionId = handle;
		}

		public byte[] MakeReqLoadLaunchingInfo(string query)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			Serializer.SaveLong(writer, transactionId);
			Serializer.SaveString(writer, query, "utf-8");
			writer.Flush();
			return stream.ToArray();
		}

		/// <summary>
		/// json is set only on success. A server code other than 0 becomes the DetailCode.
		/// </summary>
		public OrangeResult CheckAnsLoadLaunchingInfo(byte[] bytes, out string json)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			json = null;
			if (Serializer.LoadLong(reader) != transactionId)
			{
				return new OrangeResult((int)ResultCode.RESULT_NOT_EQUAL_TRANSACTION_ID);
			}
			int code = Serializer.LoadInt(reader);
			if (code != 0)
			{
				return new OrangeResult((int)ResultCode.RESULT_SERVER_ERROR, null, code);
			}
			json = Serializer.LoadString(reader, "utf-8");
			return new OrangeResult((int)ResultCode.RESULT_SUCCESS);
		}
	}
}
