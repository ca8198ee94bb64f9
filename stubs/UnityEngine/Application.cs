// Stand-in for the Unity engine: the application and its platform, Mathf, the device, the log
// and the web player's socket policy.
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// This program never runs inside a browser.
		/// </summary>
		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}

		/// <summary>
		/// A web page would run the named script function; here the call is printed.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.WriteLine("{0}({1})", functionName, string.Join(", ", args));
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsPlayer,
		IPhonePlayer,
		Android,
		LinuxPlayer
	}

	public static class Mathf
	{
		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		/// <summary>
		/// Stable for this machine: a hash of its name.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLower(); }
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public static class Security
	{
		/// <summary>
		/// Asks the policy server at ip:port for its socket policy; true when it answers.
		/// </summary>
		public static bool PrefetchSocketPolicy(string ip, int atPort)
		{
			try
			{
				using (TcpClient client = new TcpClient(ip, atPort))
				{
					NetworkStream stream = client.GetStream();
					byte[] request = Encoding.ASCII.GetBytes("<policy-file-request/>\0");
					stream.Write(request, 0, request.Length);
					return stream.Read(new byte[1024], 0, 1024) > 0;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}
}
