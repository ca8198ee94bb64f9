// The example: does the engine's and the game's part, no more.
//   sdk <gameNo> <gameId> <gameVersion> [language] [gameInfoString]
using System;
using System.Threading;
using CaldaNix;
using CaldaNix.Internal;
using Talvovik;
using Talvovik.Component;
using UnityEngine;

OrangeImpl orange = new OrangeImpl();
if (!orange.Init(int.Parse(args[1]), args[2], args[3], MarketType.FACEBOOK, ServiceZone.ALPHA_KR, Platform.WEB))
{
	Console.WriteLine(false);
	return;
}
if (args.Length > 4)
	orange.GetComponent<IPlayer>().Language = args[4];

OrangeResult loaded = null;
orange.GetComponent<ILaunching>().LoadLaunchingInfo(result => loaded = result);
RunFrames(() => loaded != null);
Print("LoadLaunchingInfo", loaded);
if (loaded.IsSuccess())
	Print("GetLaunchingState", orange.GetComponent<ILaunching>().GetLaunchingState());

if (args.Length > 5)
{
	OrangeResult login = null;
	orange.GetComponent<IAuth>().Login(args[5], result => login = result);
	Print("Login", login);
	Console.WriteLine("IsLoggedIn {0}, MemberNo {1}, Ticket {2}, GameInfoString {3}", orange.IsLoggedIn, orange.MemberNo, orange.Ticket, orange.GameInfoString);
	DateTime end = DateTime.Now.AddSeconds(15);
	RunFrames(() => orange.GameInfoString != args[5] || DateTime.Now > end);
	Console.WriteLine("After renewal: Ticket {0}, GameInfoString {1}", orange.Ticket, orange.GameInfoString);
	orange.GetComponent<IAuth>().Logout();
	Console.WriteLine("After logout: IsLoggedIn {0}", orange.IsLoggedIn);
}

static void Print(string call, OrangeResult result)
{
	Console.WriteLine("{0}: Code {1} ({2}), Message \"{3}\", DetailCode {4}", call, result.Code, (ResultCode)result.Code, result.Message, result.DetailCode);
}

static void RunFrames(Func<bool> until)
{
	while (!until())
	{
		GameObject.Frame();
		Thread.Sleep(10);
	}
}
