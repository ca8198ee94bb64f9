using System;
using System.IO;
using CaldaNix;
using CaldaNix.Internal;
using Talvovik.Component;

/// <summary>
/// Login, logout and ticket renewal against the stand-in server, after game 1's launching info
/// (a toast game, client id "client-1") has loaded.
/// </summary>
public class AuthTests : IDisposable
{
	readonly OrangeImpl orange = Sdk.Orange;
	readonly IAuth auth = Sdk.Orange.GetComponent<IAuth>();

	public AuthTests()
	{
		OrangeGameInfo.GameNo = 1;
		Assert.True(Sdk.LoadLaunchingInfo().IsSuccess());
		Environment.SetEnvironmentVariable("ORANGE_TICKET_RENEWAL_ADDRESS", Sdk.Address + "/identifier/toast/refresh");
	}

	public void Dispose()
	{
		auth.Logout();
		// Logout only clears IsLoggedIn. Three frames let the renewal reach its next wait and end.
		for (int i = 0; i < 3; i++) UnityEngine.GameObject.Frame();
	}

	OrangeResult Login(string gameInfoString)
	{
		OrangeResult login = null;
		// Login answers synchronously, so login is set by the time it is returned.
		auth.Login(gameInfoString, result => login = result);
		return login;
	}

	[Fact]
	public void LoginThenRenewalReplacesTokenAndWebTicket()
	{
		Assert.True(Login("P0=1001&P1=game1&P3=x&P4=tok&P8=web").IsSuccess());
		Assert.True(orange.IsLoggedIn);
		Assert.Equal(1001, orange.MemberNo);
		Assert.Equal("toast", orange.LoggedInType);
		// The ticket joins the provider, the launching info's client id and the P4 token with '^'.
		Assert.Equal("toast^client-1^tok", orange.Ticket);

		Sdk.RunFrames(() => orange.GameInfoString != "P0=1001&P1=game1&P3=x&P4=tok&P8=web");
		string[] pairs = orange.GameInfoString.Split('&');
		Assert.Equal(new[] { "P0=1001", "P1=game1", "P3=x" }, pairs[..3]);
		// Substring(3) drops "P4=".
		string token = pairs[3].Substring(3);
		Assert.StartsWith("tok~", token);
		Assert.StartsWith("P8=web~", pairs[4]);
		Assert.Equal(token, OrangeGameInfo.Token);
		Assert.Equal("toast^client-1^" + token, orange.Ticket);

		auth.Logout();
		Assert.False(orange.IsLoggedIn);
	}

	[Fact]
	public void LoginWithEmptyStringIsRefused()
	{
		Assert.Equal((int)ResultCode.RESULT_INVALID_PARAMETER, Login("").Code);
		Assert.False(orange.IsLoggedIn);
	}

	[Fact]
	public void RenewalWithoutWebIdentifierStartsNoRequest()
	{
		// Without P8, renewal refuses before sending anything, so the values stay as given.
		LoginUntilLogged("P0=1001&P1=game1&P4=tok", "Failed to renew game infos. invalid parameter.");
		Assert.Equal("P0=1001&P1=game1&P4=tok", orange.GameInfoString);
		Assert.Equal("toast^client-1^tok", orange.Ticket);
	}

	[Fact]
	public void RefusedRenewalKeepsTheOldValues()
	{
		Environment.SetEnvironmentVariable("ORANGE_TICKET_RENEWAL_ADDRESS", Sdk.Address + "/identifier/toast/nothing");
		LoginUntilLogged("P0=1001&P1=game1&P4=tok&P8=web", "error:404 Not Found");
		Assert.Equal("P0=1001&P1=game1&P4=tok&P8=web", orange.GameInfoString);
		Assert.Equal("toast^client-1^tok", orange.Ticket);
		Assert.True(orange.IsLoggedIn);
	}

	/// <summary>
	/// Logs in, then runs frames until the SDK has logged the text.
	/// </summary>
	void LoginUntilLogged(string gameInfoString, string text)
	{
		TextWriter stdout = Console.Out, stderr = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Console.SetError(log);
		try
		{
			Login(gameInfoString);
			// The finally block restores the console even when this wait or Login throws.
			Sdk.RunFrames(() => log.ToString().Contains(text));
		}
		finally
		{
			Console.SetOut(stdout);
			Console.SetError(stderr);
		}
	}
}
