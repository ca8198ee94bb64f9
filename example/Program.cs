// The example: does the engine's and the game's part, no more.
//   sdk <gameNo> <gameId> <gameVersion> [language] [gameInfoString]
//   download <baseUrl> <cacheFolder> <path:version:kind>...
using System;
using System.Linq;
using System.Threading;
using CaldaNix;
using CaldaNix.Internal;
using Talvovik;
using Talvovik.Component;
using UnityEngine;

// Only "download" is checked here, so any other first word runs the SDK path, which reads args[1]
// to args[3] as game number, game id and version.
if (args[0] == "download")
{
	Download(args);
	return;
}

OrangeImpl orange = new OrangeImpl();
// Market, zone and platform are fixed. A failed Init prints False and ends the run before any
// component is used.
if (!orange.Init(int.Parse(args[1]), args[2], args[3], MarketType.FACEBOOK, ServiceZone.ALPHA_KR, Platform.WEB))
{
	Console.WriteLine(false);
	return;
}
if (args.Length > 4)
	orange.GetComponent<IPlayer>().Language = args[4];

OrangeResult loaded = null;
// The callback only sets loaded, and RunFrames keeps running frames until it has. If the answer
// never comes, this loops forever.
orange.GetComponent<ILaunching>().LoadLaunchingInfo(result => loaded = result);
RunFrames(() => loaded != null);
Print("LoadLaunchingInfo", loaded);
// GetLaunchingState is asked only after a successful load, as Launching requires.
if (loaded.IsSuccess())
	Print("GetLaunchingState", orange.GetComponent<ILaunching>().GetLaunchingState());

if (args.Length > 5)
{
	OrangeResult login = null;
	// Auth.Login calls its callback before returning, so login is already set when it is printed
	// without running any frames.
	orange.GetComponent<IAuth>().Login(args[5], result => login = result);
	Print("Login", login);
	Console.WriteLine("IsLoggedIn {0}, MemberNo {1}, Ticket {2}, GameInfoString {3}", orange.IsLoggedIn, orange.MemberNo, orange.Ticket, orange.GameInfoString);
	DateTime end = DateTime.Now.AddSeconds(15);
	// Ticket renewal rewrites GameInfoString. This waits until it differs from args[5] or 15
	// seconds have passed, whichever comes first.
	RunFrames(() => orange.GameInfoString != args[5] || DateTime.Now > end);
	Console.WriteLine("After renewal: Ticket {0}, GameInfoString {1}", orange.Ticket, orange.GameInfoString);
	// Logout only clears IsLoggedIn; the renewal ends at its next wait.
	orange.GetComponent<IAuth>().Logout();
	Console.WriteLine("After logout: IsLoggedIn {0}", orange.IsLoggedIn);
}

static void Download(string[] args)
{
	GameObject gameObject = new GameObject("Downloads");
	UDownloadList list = (UDownloadList)gameObject.AddComponent(typeof(UDownloadList));
	// For example, "ui/main:3:ZippedBundle" adds path ui/main at version 3 as a zipped bundle.
	foreach (string[] item in args.Skip(3).Select(arg => arg.Split(':')))
		list.AddPath(item[0], int.Parse(item[1]), Enum.Parse<UDownloadList.Bundle>(item[2]));
	UDownload download = (UDownload)gameObject.AddComponent(typeof(UDownload));
	// The Node is made after the list is filled, because its constructor sets each listed item's
	// cache path.
	UDownload.Node node = new UDownload.Node(list, args[1], args[2]);
	node._loader = (path, job) => Console.WriteLine("Loaded {0} from {1}", path, UDownload._jobs[job]._item._cachePath);
	download._nodes.Add(node);

	// Finished once nothing remains and all four jobs are idle.
	RunFrames(() => list.remains == 0 && UDownload._jobs.All(job => job._item == null));
	Console.WriteLine("count {0}, downloads {1}, remains {2}, _downloadFails {3}", list.count, list.downloads, list.remains, list._downloadFails);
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
