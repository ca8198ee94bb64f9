/*
 * Tests SDK initialisation and loading launching info through the ILaunching component, against
 * the local server at Sdk.Address + "/lh". Tests share static state such as OrangeGameInfo.GameNo
 * and the OrangeLink endpoint. Tests that redirect OrangeLink restore it in finally, and Sdk.cs
 * turns off parallel runs so these changes do not overlap.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CaldaNix;
using CaldaNix.Internal;
using CaldaNix.Internal.Network;
using Talvovik;
using Talvovik.Component;

public class LaunchingTests
{
	[Fact]
	public void InitRefusesBadParametersThenAcceptsGoodOnes()
	{
		OrangeImpl orange = new OrangeImpl();
		Assert.False(orange.Init(0, "game1", "1.0.0", MarketType.GOOGLE, ServiceZone.ALPHA_KR, Platform.WEB));
		Assert.False(orange.Init(1, "", "1.0.0", MarketType.GOOGLE, ServiceZone.ALPHA_KR, Platform.WEB));
		Assert.Null(orange.GetComponent<ILaunching>());

		Sdk.Init(orange);
		Assert.NotNull(orange.GetComponent<ILaunching>());
		Assert.Equal(1, orange.GameNo);
		Assert.Equal("ALPHA_KR", orange.ServiceZone);
	}

	[Fact]
	public void LaunchingInfoOfAKnownGameGivesSuccessAndItsState()
	{
		// The server knows game 2 and reports it under inspection, which surfaces as the launching
		// state rather than as a failed load.
		OrangeGameInfo.GameNo = 2;
		OrangeResult result = Sdk.LoadLaunchingInfo();

		Assert.True(result.IsSuccess());
		Assert.Equal("KAKAOGAME", OrangeGameInfo.ServiceDomain);
		OrangeResult state = Sdk.Orange.GetComponent<ILaunching>().GetLaunchingState();
		Assert.Equal((int)ResultCode.RESULT_ERROR_GAME_INSPECTION, state.Code);
		Assert.Equal("Game inspection until 18:00.", state.Message);
	}

	[Fact]
	public void LoadStartedWhileAnotherAwaitsItsAnswerWaitsItsTurn()
	{
		ILaunching launching = Sdk.Orange.GetComponent<ILaunching>();
		// The test waits for a valid connection before pointing OrangeLink at the listener.
		Sdk.RunFrames(() => Connector.Instance.IsValidConnection);
		// Port 0 lets the system pick a free port. The listener accepts but never answers, so the
		// first request stays pending.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		OrangeLink.Init("http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/lh");
		try
		{
			OrangeResult first = null, second = null;
			using (TcpClient server = listener.AcceptTcpClient())
			{
				launching.LoadLaunchingInfo(result => first = result);
				// Waits until the first request's bytes have arrived, so the second load is
				// started while the first is still waiting for its answer.
				Sdk.RunFrames(() => server.Available > 0);
				launching.LoadLaunchingInfo(result => second = result);
				// Twenty frames, each followed by a short sleep, give a second request time to
				// reach the socket if it were sent at once.
				for (int i = 0; i < 20; i++)
				{
					UnityEngine.GameObject.Frame();
					Thread.Sleep(10);
				}
				byte[] received = new byte[server.Available];
				server.GetStream().ReadExactly(received);
				// Exactly one POST means the second load was held back.
				Assert.Single(Regex.Matches(Encoding.ASCII.GetString(received), "POST /lh"));
			}
			// Leaving the using block closes the connection, which ends the first request and lets
			// the held load run, so both callbacks eventually receive a result.
			Sdk.RunFrames(() => first != null && second != null);
		}
		finally
		{
			listener.Stop();
			OrangeLink.Init(Sdk.Address + "/lh");
		}
	}

	[Fact]
	public void UnknownGameGivesTheServersErrorCode()
	{
		OrangeGameInfo.GameNo = 7;
		OrangeResult result = Sdk.LoadLaunchingInfo();

		Assert.Equal((int)ResultCode.RESULT_ERROR_LAUNCHING_SERVER, result.Code);
		// The server's own code, 4004, is kept as the detail code under the generic
		// launching-server result.
		Assert.Equal(4004, result.DetailCode);
		Assert.Equal("No launching info for game 7", result.Message);
	}

	[Fact]
	public void PathTheServerDoesNotServeGivesServerResponseError()
	{
		OrangeLink.Init(Sdk.Address + "/nothing");
		try
		{
			Assert.Equal((int)ResultCode.RESULT_ERROR_SERVER_RESPONSE, Sdk.LoadLaunchingInfo().Code);
		}
		finally
		{
			OrangeLink.Init(Sdk.Address + "/lh");
		}
	}
}
