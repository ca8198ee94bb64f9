/*
 * A component that holds an ordered list of download items and its success and failure counters.
 * It also maps the running platform to a target index and name. Downloaded items are removed from
 * _items and counted, so count still gives the original total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UDownloadList : MonoBehaviour {
	public const int iOS = 0;
	public const int Android = 1;
	public const int OSX = 2;
	public const int Windows = 3;
	public static RuntimePlatform[] TargetPlatforms = new RuntimePlatform[] { RuntimePlatform.IPhonePlayer, RuntimePlatform.Android, RuntimePlatform.OSXPlayer, RuntimePlatform.WindowsPlayer };
	public static string[] TargetNames = new string[] { "iOS", "Android", "OSX", "Windows" };
	/// <summary>
	/// Clamped lookup: a platform not in TargetPlatforms gives IndexOf -1, which clamps to 0, so
	/// iOS is used.
	/// </summary>
	public static int targetPlatform { get { return Mathf.Min(Mathf.Max(Array.IndexOf(TargetPlatforms, Application.platform), 0), TargetPlatforms.Length - 1); } }
	public static string targetName { get { return TargetNames[targetPlatform]; } }

	public const string ZipExtension = ".bytes";
	public const string BundleExtension = ".unity3d";

	public bool _immediate;
	public List<Item> _items;

	/// <summary>
	/// Static, so it is shared by every list. A later item with the same path replaces an earlier
	/// one.
	/// </summary>
	public static Dictionary<string, Item> _history = new Dictionary<string, Item>();

	[NonSerialized] public int _downloadSucceeds;
	[NonSerialized] public int _downloadFails;
	[NonSerialized] public WWW _www;

	public enum Bundle {
		CompressedBundle,
		UncompressedBundle,
		ZippedBundle,
		ZippedRaw
	}

	[Serializable]
	public class Item {
		public string _path;
		public int _version;
		public Bundle _bundle;
		[NonSerialized] public string _cachePath;

		public Item(string path, int version, Bundle bundle) {
			_path = path;
			_version = version;
			_bundle = bundle;
		}
	}

	public Item item {
		get {
			// Returns the item at index _downloadFails, or null once that index passes the end.
			return _downloadFails < _items.Count ? _items[_downloadFails] : null;
		}
	}

	public int count {
		get {
			// Succeeded items have left _items, so adding them back gives the total number of
			// items.
			return _items.Count + _downloadSucceeds;
		}
	}

	public int remains {
		get {
			return _items.Count - _downloadFails;
		}
	}

	public int downloads {
		get {
			return _downloadSucceeds + _downloadFails;
		}
	}

	public void RemoveDownloaded() {
		// Takes the item at _downloadFails, the same one the item property returns.
		Item item = _items[_downloadFails];
		_history[item._path] = item;
		_items.RemoveAt(_downloadFails);
		_downloadSucceeds++;
	}

	public Item FindPath(string path) {
		return _items.Find(i => i._path == path);
	}

	public void AddPath(string path, int version, Bundle bundle) {
		_items.Add(new Item(path, version, bundle));
	}
}
