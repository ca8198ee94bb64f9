using UnityEngine;

namespace Talvovik
{
	public static class TalvovikUtil
	{
		/// <summary>
		/// The client's udid is the device's unique identifier.
		/// </summary>
		public static string CreateClientUdid()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
}
