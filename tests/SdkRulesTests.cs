/*
 * Tests SDK rules without network traffic: how launching states map to result codes, which
 * LaunchingInfo values each domain yields, market codes and auth tickets, default result messages,
 * log level filtering and prefixes, and XDR message round trips. Several tests change static state
 * (LaunchingInfo, OrangeGameInfo, OrangeLog, Console) and restore part of it in finally.
 */
using System;
using System.IO;
using System.Reflection;
using CaldaNix;
using CaldaNix.Internal;
using CaldaNix.Internal.Protocol;
using CaldaNix.Internal.XDR;
using CaldaNix.Internal.XDR.Translator;
using Talvovik;
using Talvovik.Component;

public class SdkRulesTests
{
	[Fact]
	public void LaunchingStateMapsToResultCodes()
	{
		// The state may be numeric or named. Mapped states return the server's stateMessage, while
		// success and unknown states such as "-1" and "5" get fixed text.
		var table = new (string state, ResultCode code, string message)[]
		{
			("0", ResultCode.RESULT_SUCCESS, "Success."),
			("STATE_LAUNCHING_OK", ResultCode.RESULT_SUCCESS, "Success."),
			("1", ResultCode.RESULT_ERROR_GAMEINFO, "m"),
			("2", ResultCode.RESULT_ERROR_CLIENT_VERSION, "m"),
			("3", ResultCode.RESULT_ERROR_CLIENT_LATEST_VERSION_EXIST, "m"),
			("4", ResultCode.RESULT_ERROR_DRAMETOR_INSPECTION, "m"),
			("8", ResultCode.RESULT_ERROR_GAME_INSPECTION, "m"),
			("10", ResultCode.RESULT_ERROR_PLATFORM_INSPECTION, "m"),
			("20", ResultCode.RESULT_ERROR_RESOURCE_UPDATE, "m"),
			("91", ResultCode.RESULT_ERROR_BLOCKED_DEVICE, "m"),
			("92", ResultCode.RESULT_ERROR_NOT_USABLE_DEVICE, "m"),
			("98", ResultCode.RESULT_ERROR_SERVICE_CLOSED, "m"),
			("99", ResultCode.RESULT_ERROR_INTERNAL, "m"),
			("-1", ResultCode.RESULT_ERROR_LAUNCHING_UNKNOWN, "Unknown Launching Error"),
			("5", ResultCode.RESULT_ERROR_LAUNCHING_UNKNOWN, "Unknown Launching Error"),
		};
		foreach (var row in table)
		{
			LaunchingInfo.SetLaunchingInfos("{\"state\":\"" + row.state + "\",\"stateMessage\":\"m\"}");
			OrangeResult result = new Launching().GetLaunchingStateResult();
			Assert.Equal((int)row.code, result.Code);
			Assert.Equal(row.message, result.Message);
		}
		// An empty state is not mapped to the unknown code; it throws ArgumentException.
		LaunchingInfo.SetLaunchingInfos("{\"state\":\"\"}");
		Assert.Throws<ArgumentException>(() => new Launching().GetLaunchingStateResult());
	}

	[Fact]
	public void LaunchingInfoValuesDependOnTheDomain()
	{
		// The domain is upper-cased, this domain takes kakaoClientId, "y" makes the game
		// loginable, and a numeric errorCode comes back as the string "12".
		LaunchingInfo.SetLaunchingInfos("{\"serviceDomain\":\"kakaoGame\",\"kakaoClientId\":\"k\",\"toastClientId\":\"t\",\"loginable\":\"y\",\"errorCode\":12}");
		Assert.Equal("KAKAOGAME", LaunchingInfo.ServiceDomain);
		Assert.Equal("k", LaunchingInfo.ClientId);
		Assert.True(LaunchingInfo.IsLoginable);
		Assert.Equal("12", LaunchingInfo.Error);

		// This domain takes the other client id key. A missing loginable counts as false and a
		// missing errorCode gives "".
		LaunchingInfo.SetLaunchingInfos("{\"serviceDomain\":\"globalgame_royal\",\"kakaoClientId\":\"k\",\"toastClientId\":\"t\"}");
		Assert.Equal("t", LaunchingInfo.ClientId);
		Assert.False(LaunchingInfo.IsLoginable);
		Assert.Equal("", LaunchingInfo.Error);

		// A domain matching neither rule gives an empty client id, even when a client id key is
		// present.
		LaunchingInfo.SetLaunchingInfos("{\"serviceDomain\":\"other\",\"toastClientId\":\"t\"}");
		Assert.Equal("", LaunchingInfo.ClientId);
	}

	[Fact]
	public void MarketCodeAndAuthTicket()
	{
		OrangeGameInfo.SetMarketCode(MarketType.GOOGLE);
		Assert.Equal("KG", OrangeGameInfo.MarketCode);
		OrangeGameInfo.SetMarketCode(MarketType.APPLE);
		Assert.Equal("KA", OrangeGameInfo.MarketCode);
		OrangeGameInfo.SetMarketCode(MarketType.DRAMETOR);
		Assert.Equal("KH", OrangeGameInfo.MarketCode);
		// An unknown market value falls back to the same code as DRAMETOR.
		OrangeGameInfo.SetMarketCode((MarketType)99);
		Assert.Equal("KH", OrangeGameInfo.MarketCode);
		OrangeGameInfo.SetMarketCode(MarketType.FACEBOOK);
		Assert.Equal("GF", OrangeGameInfo.MarketCode);

		string domain = OrangeGameInfo.ServiceDomain;
		try
		{
			OrangeGameInfo.ServiceDomain = "TOASTGAME";
			// A ticket is <domain prefix>^<second argument>^<first argument>. An empty token or id
			// gives null instead of a ticket.
			Assert.Equal("toast^abc^t1", OrangeGameInfo.MakeAuthTicket("t1", "abc"));
			Assert.Null(OrangeGameInfo.MakeAuthTicket("", "abc"));
			Assert.Null(OrangeGameInfo.MakeAuthTicket("t1", ""));
			OrangeGameInfo.ServiceDomain = "KAKAOGAME";
			Assert.Equal("neo^abc^t1", OrangeGameInfo.MakeAuthTicket("t1", "abc"));
		}
		finally
		{
			OrangeGameInfo.ServiceDomain = domain;
		}
	}

	[Fact]
	public void ResultMessages()
	{
		// A known code gets a default message, while an explicit message, even "", replaces it.
		Assert.Equal("Invalid parameter.", new OrangeResult((int)ResultCode.RESULT_INVALID_PARAMETER).Message);
		Assert.Equal("", new OrangeResult((int)ResultCode.RESULT_INVALID_PARAMETER, "").Message);
		Assert.Equal("given", new OrangeResult(0, "given").Message);
		// Some codes, like HTTP status and unknown numbers such as 12345, have an empty default
		// message.
		Assert.Equal("", new OrangeResult((int)ResultCode.RESULT_ERROR_HTTP_STATUS).Message);
		Assert.Equal("", new OrangeResult(12345).Message);
		// Code 0 counts as success whatever its detail code.
		Assert.True(new OrangeResult(0, null, 7).IsSuccess());
		Assert.False(new OrangeResult((int)ResultCode.RESULT_SERVER_ERROR).IsSuccess());
	}

	[Fact]
	public void LogLevelsAndPrefix()
	{
		// Both streams are redirected into one writer, so the order of lines across levels can be
		// checked.
		TextWriter stdout = Console.Out, stderr = Console.Error;
		string component = OrangeLog.ComponentName;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Console.SetError(log);
		try
		{
			OrangeLog.ComponentName = "C";
			OrangeLog.LogLevel = LogLevelType.INFO;
			OrangeLog.Debug("d");
			OrangeLog.Info("i", this, "M");
			OrangeLog.LogLevel = LogLevelType.WARN;
			OrangeLog.Info("i2");
			OrangeLog.Warn("w", this);
			OrangeLog.LogLevel = LogLevelType.ERROR;
			OrangeLog.Warn("w2");
			OrangeLog.Error("e");
			OrangeLog.ComponentName = null;
			OrangeLog.Error("e2", null, "M");
			OrangeLog.Error("e3");
			// Each level drops lower calls: INFO drops Debug, WARN drops Info and ERROR drops
			// Warn. A prefix shows [component] and [Type::Method]. A null component drops the
			// first bracket, and no context with no method drops the second together with its
			// space.
			Assert.Equal(new[] { "[C][SdkRulesTests::M] i", "Warning: [C][SdkRulesTests] w", "Error: [C]e", "Error: [::M] e2", "Error: e3", "" },
				log.ToString().Split(Environment.NewLine));
		}
		finally
		{
			Console.SetOut(stdout);
			Console.SetError(stderr);
			OrangeLog.ComponentName = component;
			OrangeLog.LogLevel = LogLevelType.DEBUG;
		}
	}

	[Theory]
	[InlineData(typeof(ToastLoginReqBiData))]
	[InlineData(typeof(ToastLoginReqOAuthData))]
	[InlineData(typeof(ToastLoginReqOAuthProfile))]
	public void XdrBlocksLoadWhatTheySave(Type type)
	{
		// Fill gives every field a distinct value, so a swapped or dropped field fails the
		// comparison.
		IMessage message = Fill((IMessage)Activator.CreateInstance(type));
		byte[] alone = Save(message, (stream, m) => m.Save(stream));
		byte[] sub = Save(message, Serializer.SaveMessage);
		// A standalone save is 4 bytes longer than SaveMessage. Those first 4 bytes are the type's
		// nMsgID.
		Assert.Equal(alone.Length - 4, sub.Length);
		Assert.Equal(type.GetField("nMsgID").GetValue(null), Serializer.LoadInt(new BinaryReader(new MemoryStream(alone))));

		IMessage loaded = (IMessage)Activator.CreateInstance(type);
		loaded.Load(new BinaryReader(new MemoryStream(alone)));
		AssertSameFields(message, loaded);
		loaded = (IMessage)Activator.CreateInstance(type);
		Serializer.LoadMessage(new BinaryReader(new MemoryStream(sub)), loaded);
		AssertSameFields(message, loaded);
		Assert.False(loaded.GetSubMessageFlag());

		// Bytes that start with another type's id must be rejected on Load.
		IMessage other = type == typeof(ToastLoginReqBiData) ? new ToastLoginReqOAuthData() : new ToastLoginReqBiData();
		byte[] wrong = Save(Fill(other), (stream, m) => m.Save(stream));
		Assert.Throws<XDRException>(() => ((IMessage)Activator.CreateInstance(type)).Load(new BinaryReader(new MemoryStream(wrong))));
	}

	[Fact]
	public void XdrEmptyStringComesBackNull()
	{
		ToastLoginReqOAuthProfile profile = new ToastLoginReqOAuthProfile { nickname = "" };
		ToastLoginReqOAuthProfile loaded = new ToastLoginReqOAuthProfile();
		loaded.Load(new BinaryReader(new MemoryStream(Save(profile, (stream, m) => m.Save(stream)))));
		// An empty string is written so that it reads back as null, not as "".
		Assert.Null(loaded.nickname);
	}

	[Fact]
	public void LaunchingMessageChecksTransactionIdAndServerCode()
	{
		LaunchingMessage message = new LaunchingMessage(42);
		// A request holds the transaction id as a long, then the query as UTF-8. The é checks that
		// multi-byte text survives.
		BinaryReader request = new BinaryReader(new MemoryStream(message.MakeReqLoadLaunchingInfo("/q?gameNo=é")));
		Assert.Equal(42, Serializer.LoadLong(request));
		Assert.Equal("/q?gameNo=é", Serializer.LoadString(request, "utf-8"));

		string json;
		// A mismatched id fails before the body is read, leaving json null. A nonzero server code
		// becomes RESULT_SERVER_ERROR with that code as detail.
		Assert.Equal((int)ResultCode.RESULT_NOT_EQUAL_TRANSACTION_ID, message.CheckAnsLoadLaunchingInfo(Answer(41, 0, "{}"), out json).Code);
		Assert.Null(json);
		OrangeResult result = message.CheckAnsLoadLaunchingInfo(Answer(42, 9, "{}"), out json);
		Assert.Equal((int)ResultCode.RESULT_SERVER_ERROR, result.Code);
		Assert.Equal(9, result.DetailCode);
		Assert.True(message.CheckAnsLoadLaunchingInfo(Answer(42, 0, "{\"a\":1}"), out json).IsSuccess());
		Assert.Equal("{\"a\":1}", json);
	}

	/// <summary>
	/// Builds an answer in the layout CheckAnsLoadLaunchingInfo reads: transaction id, server code,
	/// then UTF-8 JSON.
	/// </summary>
	static byte[] Answer(long transactionId, int code, string json)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		Serializer.SaveLong(writer, transactionId);
		Serializer.SaveInt(writer, code);
		Serializer.SaveString(writer, json, "utf-8");
		return stream.ToArray();
	}

	static byte[] Save(IMessage message, Action<BinaryWriter, IMessage> save)
	{
		MemoryStream stream = new MemoryStream();
		save(new BinaryWriter(stream), message);
		return stream.ToArray();
	}

	/// <summary>
	/// Gives every field its own value: strings with a non-ASCII letter, numbers past 16 bits.
	/// </summary>
	static IMessage Fill(IMessage message)
	{
		// Starting at 70000 pushes int fields past 16 bits. Long fields get n * 100000, e.g. 70001
		// * 100000 = 7000100000, past 32 bits.
		int n = 70000;
		foreach (FieldInfo field in message.GetType().GetFields())
		{
			// Constants such as nMsgID are skipped because they cannot be set.
			if (field.IsLiteral) continue;
			n++;
			field.SetValue(message, field.FieldType == typeof(string) ? field.Name + "é" : field.FieldType == typeof(int) ? n : (object)(n * 100000L));
		}
		return message;
	}

	static void AssertSameFields(IMessage expected, IMessage actual)
	{
		foreach (FieldInfo field in expected.GetType().GetFields())
			Assert.Equal(field.GetValue(expected), field.GetValue(actual));
	}
}
