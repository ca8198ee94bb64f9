// The example: does the engine's and the game's part, no more.
//   sdk <gameNo> <gameId> <gameVersion> [language]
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
