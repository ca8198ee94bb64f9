using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CaldaNix;
using Talvovik;
using Talvovik.Component;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-in server on a free loopback port, serving the files of a new folder, and one SDK
/// initialised against it, as a game would hold it.
/// </summary>
static class Sdk
{
	public static readonly string Files = System.IO.Directory.CreateTempSubdirectory().FullName;
	public static readonly string Address = global::Server.Start(0, Files).Urls.First();
	public static readonly OrangeImpl Orange = Init(new OrangeImpl());

	public static OrangeImpl Init(OrangeImpl orange)
	{
		Environment.SetEnvironmentVariable("ORANGE_SERVER_ADDRESS", Address + "/lh");
		Assert.True(orange.Init(1, "game1", "1.0.0", MarketType.FACEBOOK, ServiceZone.ALPHA_KR, Platform.WEB));
		return orange;
	}

	public static OrangeResult LoadLaunchingInfo()
	{
		OrangeResult loaded = null;
		Orange.GetComponent<ILaunching>().LoadLaunchingInfo(result => loaded = result);
		RunFrames(() => loaded != null);
		return loaded;
	}

	/// <summary>
	/// Runs engine frames until the condition holds; fails after 20 seconds.
	/// </summary>
	public static void RunFrames(Func<bool> until)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!until())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out");
			GameObject.Frame();
			Thread.Sleep(5);
		}
	}
}
