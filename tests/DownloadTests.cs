/*
 * Tests that drive UDownload nodes through engine frames against the local file server, checking
 * that items are fetched, unzipped into a versioned cache folder, passed to the node's loader and
 * counted on their UDownloadList. Each test writes files into Sdk.Files with Serve, builds a node
 * with Start, then runs frames with RunUntilIdle until the node is paused or its list has nothing
 * remaining and no entry in the static job table holds an item. The loader hook fills the loaded
 * list, so assertions compare what was loaded against the expected cache paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Bundle = UDownloadList.Bundle;

public class DownloadTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so each test gets its own empty temporary cache
	/// folder, and files cached by one test cannot count as cached in another.
	/// </summary>
	readonly string cache = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// Holds one "path cachePath" entry per load. Tests compare it after Order(), so load order
	/// across jobs is not checked.
	/// </summary>
	readonly List<string> loaded = new List<string>();

	/// <summary>
	/// Text that gzip makes two to three times smaller.
	/// </summary>
	static readonly byte[] Content = Encoding.ASCII.GetBytes(string.Join("\n", Enumerable.Range(0, 3000)));

	/// <summary>
	/// Returns the bytes written so a caller can learn the gzip length, which the cache file names
	/// use.
	/// </summary>
	static byte[] Serve(string name, bool zip)
	{
		MemoryStream zipped = new MemoryStream();
		// The using block disposes the GZipStream before ToArray runs, which flushes the last
		// compressed block and the gzip trailer into zipped.
		using (GZipStream gzip = new GZipStream(zipped, CompressionLevel.Optimal))
			gzip.Write(Content);
		byte[] bytes = zip ? zipped.ToArray() : Content;
		File.WriteAllBytes(Path.Combine(Sdk.Files, name), bytes);
		return bytes;
	}

	/// <summary>
	/// A game object with a list of items and a UDownload whose one node loads them from the
	/// stand-in server into the cache folder, noting each loaded path and cache path.
	/// </summary>
	UDownload.Node Start(bool immediate, params UDownloadList.Item[] items)
	{
		// The trailing slash makes served items resolve to Address + "/" + path + extension, as
		// the expected URL in the first test shows.
		UDownload.Node node = new UDownload.Node(List(immediate, items), Sdk.Address + "/", cache);
		// Nothing is actually loaded. The hook records the item path and the cache path of the
		// static job entry it was handed.
		node._loader = (path, job) => loaded.Add(path + " " + UDownload._jobs[job]._item._cachePath);
		((UDownload)new GameObject("Downloads").AddComponent(typeof(UDownload)))._nodes.Add(node);
		return node;
	}

	static UDownloadList List(bool immediate, params UDownloadList.Item[] items)
	{
		UDownloadList list = (UDownloadList)new GameObject("List").AddComponent(typeof(UDownloadList));
		list._immediate = immediate;
		list._items.AddRange(items);
		return list;
	}

	static void RunUntilIdle(UDownload.Node node)
	{
		// The job check keeps frames running until every job has released its item, so no download
		// is still in flight when assertions start. Sdk.RunFrames fails the test after 20 seconds.
		Sdk.RunFrames(() => (node._paused || node._list.remains == 0) && UDownload._jobs.All(job => job._item == null));
	}

	[Fact]
	public void DownloadsThenASecondNodeLoadsZippedItemsFromCache()
	{
		// A unique prefix keeps these names apart from other tests' files in the shared Sdk.Files
		// folder.
		string id = Guid.NewGuid().ToString("N");
		// Only z's length is kept. r serves the same content, so its cache file is also named
		// zippedLength + ".1".
		int zippedLength = Serve(id + "z.bytes.unity3d", true).Length;
		Serve(id + "r.bytes.unity3d", true);
		Serve(id + "p.unity3d", false);
		UDownload.Node node = Start(false, new UDownloadList.Item(id + "z", 3, Bundle.ZippedBundle), new UDownloadList.Item("sub/" + id + "r", 1, Bundle.ZippedRaw), new UDownloadList.Item(id + "p", 1, Bundle.CompressedBundle));
		RunUntilIdle(node);

		// A zipped item is cached as cache/path/<gzip length>.<version> and holds the unzipped
		// Content.
		string zipped = Path.Combine(cache, id + "z", zippedLength + ".3");
		Assert.Equal(Content, File.ReadAllBytes(zipped));
		Assert.Equal(Content, File.ReadAllBytes(Path.Combine(cache, "sub", id + "r", zippedLength + ".1")));
		// _caches maps each cache folder to its version followed by its gzip size.
		Assert.Equal(new[] { 3, zippedLength }, node._caches[Path.Combine(cache, id + "z")]);
		string raw = "sub/" + id + "r " + Path.Combine(cache, "sub", id + "r") + "/" + zippedLength + ".1";
		// The compressed bundle is loaded straight from its server URL, while both zipped items
		// are loaded from their cache files.
		Assert.Equal(new[] { id + "p " + Sdk.Address + "/" + id + "p.unity3d", raw, id + "z " + zipped }.Order(), loaded.Order());
		Assert.Equal((3, 3, 0, 0), (node._list.count, node._list.downloads, node._list.remains, node._list._downloadFails));

		// With the server files gone, the second node can only succeed by finding both zipped
		// items in the cache that the first node left.
		foreach (string file in Directory.GetFiles(Sdk.Files, id + "*"))
			File.Delete(file);
		loaded.Clear();
		node = Start(false, new UDownloadList.Item(id + "z", 3, Bundle.ZippedBundle), new UDownloadList.Item("sub/" + id + "r", 1, Bundle.ZippedRaw));
		RunUntilIdle(node);
		Assert.Equal(new[] { raw, id + "z " + zipped }.Order(), loaded.Order());
		Assert.Equal(0, node._list._downloadFails);
	}

	[Fact]
	public void FileTheServerLacksEndsAmongTheFailuresAtTheFront()
	{
		Serve("present.unity3d", false);
		UDownload.Node node = Start(true, new UDownloadList.Item("present", 1, Bundle.UncompressedBundle), new UDownloadList.Item("absent", 1, Bundle.UncompressedBundle), new UDownloadList.Item("present", 2, Bundle.UncompressedBundle));
		RunUntilIdle(node);

		Assert.Equal(2, loaded.Count);
		// Both copies of "present" are loaded and removed, leaving only the item the server lacks.
		Assert.Equal("absent", Assert.Single(node._list._items)._path);
		// downloads counts attempts including the failed one: 3 attempts, 0 remaining, 1 failure.
		Assert.Equal((3, 3, 0, 1), (node._list.count, node._list.downloads, node._list.remains, node._list._downloadFails));
	}

	[Fact]
	public void EvaluatorSkipsOrPausesItems()
	{
		Serve("ok.unity3d", false);
		UDownload.Node node = Start(true, new UDownloadList.Item("skip", 1, Bundle.CompressedBundle), new UDownloadList.Item("ok", 1, Bundle.CompressedBundle), new UDownloadList.Item("wait", 1, Bundle.CompressedBundle), new UDownloadList.Item("ok", 2, Bundle.CompressedBundle));
		// A false verdict skips an item, null pauses the node and true lets it load.
		node._evaluator = path => path == "skip" ? false : path == "wait" ? null : true;
		RunUntilIdle(node);

		Assert.True(node._paused);
		Assert.Single(loaded);
		// The skipped item stays at the front as a failure. The pause leaves "wait" and the second
		// "ok" unprocessed, so only the first "ok" was loaded.
		Assert.Equal(new[] { "skip", "wait", "ok" }, node._list._items.Select(item => item._path));
		Assert.Equal((1, 2, 0), (node._list._downloadFails, node._list.remains, node._items));
	}

	[Fact]
	public void IsCachedKeepsOnlyTheRecordedVersionAndSize()
	{
		// The item asks for version 2 and each file is named 100.<version>. Sizes 100 and 999 are
		// kept, while 99, 1000 and any file for version 3 are rejected.
		var cases = new (int version, int size, bool kept)[] { (2, 100, true), (2, 999, true), (2, 99, false), (2, 1000, false), (3, 100, false) };
		foreach (var row in cases)
		{
			string folder = Path.Combine(cache, "item");
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "100." + row.version), new byte[row.size]);
			UDownloadList.Item item = new UDownloadList.Item("item", 2, Bundle.ZippedBundle);
			UDownload.Node node = new UDownload.Node(List(true, item), "", cache);
			Assert.Equal(row.kept, item.IsCached(node, "unused"));
			// A rejected cache file is deleted, not only ignored.
			Assert.Equal(row.kept, File.Exists(Path.Combine(folder, "100." + row.version)));
			Directory.Delete(folder, true);
		}

		UDownloadList.Item stray = new UDownloadList.Item("stray", 1, Bundle.ZippedBundle);
		Directory.CreateDirectory(Path.Combine(cache, "stray"));
		File.WriteAllBytes(Path.Combine(cache, "stray", "100.1"), new byte[100]);
		UDownload.Node strayNode = new UDownload.Node(List(true, stray), "", cache);
		// The file is removed after the node was built, yet IsCached still returns false and
		// deletes the empty folder.
		File.Delete(Path.Combine(cache, "stray", "100.1"));
		Assert.False(stray.IsCached(strayNode, "unused"));
		Assert.False(Directory.Exists(Path.Combine(cache, "stray")));
	}

	[Fact]
	public void ListCountsAcrossRemoveDownloaded()
	{
		UDownloadList list = List(false);
		list.AddPath("a", 1, Bundle.CompressedBundle);
		list.AddPath("b", 1, Bundle.CompressedBundle);
		list.AddPath("c", 1, Bundle.CompressedBundle);
		// One failure marks "a" as a failed front item, so RemoveDownloaded takes the item after
		// it.
		list._downloadFails = 1;

		list.RemoveDownloaded();
		// Worked trace: the first call removes "b", giving downloads = 1 failure + 1 removed = 2
		// and remains 1, with "c" now current. The removed item stays findable by path in the
		// static _history.
		Assert.Equal((3, 2, 1), (list.count, list.downloads, list.remains));
		Assert.Equal("c", list.item._path);
		Assert.Equal("b", UDownloadList._history["b"]._path);
		Assert.Equal(list.FindPath("c"), list.item);

		list.RemoveDownloaded();
		Assert.Null(list.item);
		Assert.Equal((3, 3, 0), (list.count, list.downloads, list.remains));
	}
}
