using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// Runs the downloads of its nodes' lists on a fixed number of jobs. Each frame a finished job's
/// item is stored and handed to its node's loader, and an idle job takes the next item of a node.
/// </summary>
public class UDownload : MonoBehaviour {
	public class Job {
		public Node _node;
		/// <summary>
		/// The item the job holds, or null when it is idle.
		/// </summary>
		public UDownloadList.Item _item;
		public string _url;
		public WWW _www;
	}

	public static Job[] _jobs = new Job[] { new Job(), new Job(), new Job(), new Job() };

	public class Node {
		/// <summary>
		/// Base URL of the node's bundles, ending in '/'.
		/// </summary>
		public string _path;
		public UDownloadList _list;
		/// <summary>
		/// An item's folder to {version, length} of the one file it holds, named "length.version".
		/// </summary>
		public Dictionary<string, int[]> _caches = new Dictionary<string, int[]>();
		/// <summary>
		/// How many items the node's jobs hold.
		/// </summary>
		public int _items;
		public bool _paused;
		/// <summary>
		/// The game's verdict on a path: true, false, or null for "not yet".
		/// </summary>
		public Func<string, bool?> _evaluator;
		public Action<string, int> _loader;

		/// <summary>
		/// A zipped item's cache path is its own folder under cache, any other item's its URL.
		/// </summary>
		public Node(UDownloadList list, string path, string cache) {
			_list = list;
			_path = path;
			foreach (UDownloadList.Item item in list._items) {
				if (item._bundle == UDownloadList.Bundle.ZippedBundle || item._bundle == UDownloadList.Bundle.ZippedRaw) {
					item._cachePath = Path.Combine(cache, item._path);
					if (Directory.Exists(item._cachePath)) {
						foreach (string file in Directory.GetFiles(item._cachePath)) {
							string[] parts = Path.GetFileName(file).Split('.');
							int length, version;
							if (parts.Length == 2 && int.TryParse(parts[0], out length) && int.TryParse(parts[1], out version)) {
								_caches[item._cachePath] = new int[] { version, length };
							}
						}
					}
				}
				else {
					item._cachePath = path + item._path + UDownloadList.BundleExtension;
				}
			}
		}

		public bool? Evaluator(string path) {
			return _evaluator == null ? true : _evaluator(path);
		}

		public void Loader(string path, int job) {
			if (_loader != null) {
				_loader(path, job);
			}
		}
	}

	public List<Node> _nodes = new List<Node>();

	void Update() {
		for (int job = 0; job < _jobs.Length; job++) {
			if (_jobs[job]._item != null && _jobs[job]._www.isDone) {
				Finish(job);
			}
			for (int n = 0; n < _nodes.Count && _jobs[job]._item == null; n++) {
				Node node = _nodes[n];
				if (!node._paused && node._list.Remains(node._items)) {
					_jobs[job]._node = node;
					node._list.NextItem(job);
					if (_jobs[job]._item != null) {
						node._items++;
						_jobs[job]._www = node._list._immediate ? new WWW(_jobs[job]._url) : WWW.LoadFromCacheOrDownload(_jobs[job]._url, _jobs[job]._item._version);
					}
				}
			}
		}
	}

	/// <summary>
	/// A zipped item's payload, gzip, is unzipped into "length.version" in its folder, length being
	/// the zipped length. A failed item moves to the front of the list, among the failures.
	/// </summary>
	void Finish(int job) {
		Node node = _jobs[job]._node;
		UDownloadList.Item item = _jobs[job]._item;
		if (string.IsNullOrEmpty(_jobs[job]._www.error)) {
			if (item._bundle == UDownloadList.Bundle.ZippedBundle || item._bundle == UDownloadList.Bundle.ZippedRaw) {
				byte[] zipped = ((TextAsset)_jobs[job]._www.assetBundle.mainAsset).bytes;
				if (Directory.Exists(item._cachePath)) {
					Directory.Delete(item._cachePath, true);
				}
				Directory.CreateDirectory(item._cachePath);
				string file = item._cachePath + '/' + zipped.Length + '.' + item._version;
				using (GZipStream unzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
				using (FileStream output = File.Create(file)) {
					unzip.CopyTo(output);
				}
				node._caches[item._cachePath] = new int[] { item._version, zipped.Length };
				item._cachePath = file;
			}
			node.Loader(item._path, job);
			node._list.RemoveDownloaded(item);
		}
		else {
			node._list._items.Remove(item);
			node._list._items.Insert(node._list._downloadFails++, item);
		}
		node._items--;
		_jobs[job]._item = null;
	}
}
