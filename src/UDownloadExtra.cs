/*
 * Extension methods that walk an asset list for one download job. NextItem starts past the list's
 * failures plus the job node's own count. It asks the node's Evaluator about each item: null
 * pauses the node, false counts a failure, and true selects the item and builds its URL. Items
 * IsCached finds on disk are handed to the node's Loader (zipped kinds only) and removed through
 * RemoveDownloaded, so the scan goes on at the same index. The job ends holding either the first
 * item that still needs downloading or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class UDownloadExtra {
	public static void NextItem(this UDownloadList list, int job) {
		UDownload.Node node = UDownload._jobs[job]._node;
		int i = list._downloadFails + node._items;
		while (i < list._items.Count) {
			UDownloadList.Item item = list._items[i];
			// The tri-state result picks the case: no value means wait, false means skip as
			// failed, and true means take this item.
			bool? ok = node.Evaluator(item._path);
			if (!ok.HasValue) {
				node._paused = true;
				UDownload._jobs[job]._item = null;
				return;
			}
			if (!ok.Value) {
				list._downloadFails++;
				i++;
			}
			else {
				UDownload._jobs[job]._item = item;
				if (item._bundle == UDownloadList.Bundle.ZippedBundle || item._bundle == UDownloadList.Bundle.ZippedRaw) {
					UDownload._jobs[job]._url = node._path + Path.GetFileName(item._cachePath) + UDownloadList.ZipExtension + UDownloadList.BundleExtension;
					if (item.IsCached(node, UDownload._jobs[job]._url)) {
						int[] cache = node._caches[item._cachePath];
						// Turns the cache path into the cached file's path, named "size.version"
						// in the same form IsCached checks, so the Loader can find it.
						item._cachePath += '/' + cache[1].ToString() + '.' + cache[0];
						node.Loader(item._path, job);
						list.RemoveDownloaded(item);
						// Removal shifts later items down one place, so i is not advanced.
						continue;
					}
				}
				else {
					UDownload._jobs[job]._url = item._cachePath;
					// For the other bundle kinds, a cache hit is only skipped when the node has no
					// loader.
					if (node._loader == null && item.IsCached(node, UDownload._jobs[job]._url)) {
						list.RemoveDownloaded(item);
						continue;
					}
				}
				return;
			}
		}
		UDownload._jobs[job]._item = null;
	}

	/// <summary>
	/// Compares the list's length with its failure count plus the given count.
	/// </summary>
	public static bool Remains(this UDownloadList list, int items) {
		if (list._items.Count > list._downloadFails + items) {
			return true;
		}
		return false;
	}

	public static void RemoveDownloaded(this UDownloadList list, UDownloadList.Item item) {
		UDownloadList._history[item._path] = item;
		list._items.Remove(item);
		list._downloadSucceeds++;
	}

	/// <summary>
	/// When the list is not immediate, Unity's version cache is checked first. A hit returns true
	/// only for the compressed and uncompressed bundle kinds, and a miss returns false at once.
	/// Otherwise the node's cache table decides, with entry [0] as the version and [1] as the size.
	/// </summary>
	public static bool IsCached(this UDownloadList.Item item, UDownload.Node node, string url) {
		if (!node._list._immediate) {
			if (Caching.IsVersionCached(url, item._version)) {
				if (item._bundle == UDownloadList.Bundle.CompressedBundle || item._bundle == UDownloadList.Bundle.UncompressedBundle) {
					return true;
				}
			}
			else {
				return false;
			}
		}
		if (node._caches == null) {
			return false;
		}
		int[] cache;
		if (!node._caches.TryGetValue(item._cachePath, out cache)) {
			return false;
		}
		FileInfo info = new FileInfo(item._cachePath + '/' + cache[1] + '.' + cache[0]);
		if (info.Exists) {
			if (cache[0] == item._version) {
				int length = (int)info.Length;
				// The file's size must fall in [cache[1], 10*cache[1]); for example, cache[1]=1000
				// accepts lengths 1000 through 9999.
				if (cache[1] <= length && cache[1] * 10 > length) {
					return true;
				}
			}
			// Anything that fails the checks is deleted, so the next call reports a miss.
			info.Delete();
		}
		else if (Directory.Exists(item._cachePath)) {
			Directory.Delete(item._cachePath, true);
		}
		else if (File.Exists(item._cachePath)) {
			File.Delete(item._cachePath);
		}
		return false;
	}
}
