// Stand-in for the Unity engine: web requests that run in the background, the download cache, and
// the asset bundles they give.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	/// <summary>
	/// A GET, or a form POST, that starts at once; isDone turns true when the answer is in, and
	/// error holds the failure or a status other than 2xx. Dispose lets go of the answer.
	/// </summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();
		private volatile bool done;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form) : this(() => Fetch(url, form))
		{
		}

		private WWW(Func<Task<byte[]>> fetch)
		{
			Task.Run(async () =>
			{
				try
				{
					bytes = await fetch();
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				done = true;
			});
		}

		private static async Task<byte[]> Fetch(string url, WWWForm form)
		{
			using (HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
			{
				if (!response.IsSuccessStatusCode)
					throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return await response.Content.ReadAsByteArrayAsync();
			}
		}

		/// <summary>
		/// Reads the file of that URL and version from the cache, or fetches it and keeps it there.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Caching.FileOf(url, version);
			return new WWW(async () =>
			{
				if (!File.Exists(file))
				{
					byte[] fetched = await Fetch(url, null);
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.WriteAllBytes(file, fetched);
				}
				return File.ReadAllBytes(file);
			});
		}

		public bool isDone
		{
			get { return done; }
		}

		public string error { get; private set; }

		public byte[] bytes { get; private set; }

		public string text
		{
			get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); }
		}

		public AssetBundle assetBundle
		{
			get { return new AssetBundle { mainAsset = new TextAsset { bytes = bytes } }; }
		}

		public void Dispose()
		{
			bytes = null;
		}
	}

	/// <summary>
	/// The engine's download cache: one file a URL and version, kept from run to run.
	/// </summary>
	public static class Caching
	{
		private static readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityEngine", "Cache");

		internal static string FileOf(string url, int version)
		{
			return Path.Combine(folder, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "." + version);
		}

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(FileOf(url, version));
		}
	}

	public class Object
	{
	}

	/// <summary>
	/// The stand-in does not rebuild the bundle format: a fetched file is taken whole as the bytes
	/// of the bundle's main asset, a TextAsset.
	/// </summary>
	public class AssetBundle
	{
		public Object mainAsset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}
}
