using CaldaNix.Internal;

namespace Talvovik.Component
{
	public interface IAuth
	{
		void Login(string gameInfoString, OrangeDelegate callback);
		void Logout();
	}

	/// <summary>
	/// Auth component: logs in from the game info string that the game's web page hands the game
	/// ('&amp;'-separated name=value pairs: P0 member number, P1 game id, P4 access token, P8 web
	/// identifier), and keeps the ticket renewed while logged in.
	/// </summary>
	public class Auth : IAuth
	{
		public void Login(string gameInfoString, OrangeDelegate callback)
		{
			if (string.IsNullOrEmpty(gameInfoString))
			{
				callback(new OrangeResult((int)ResultCode.RESULT_INVALID_PARAMETER));
				return;
			}

			long memberNo;
			long.TryParse(GetValue(gameInfoString, "P0"), out memberNo);
			OrangeGameInfo.GameInfoString = gameInfoString;
			OrangeGameInfo.Token = GetValue(gameInfoString, "P4");
			OrangeGameInfo.AuthTicket = OrangeGameInfo.MakeAuthTicket(OrangeGameInfo.Token, LaunchingInfo.ClientId);
			PlayerInfo.MemberNo = memberNo;
			OrangeGameInfo.LoggedInType = OrangeGameInfo.OAuthProvider;
			OrangeGameInfo.IsLoggedIn = true;
			TicketRenewalManager.StartRenewTicket();
			callback(new OrangeResult((int)ResultCode.RESULT_SUCCESS));
		}

		/// <summary>
		/// The ticket renewal ends at its next wait.
		/// </summary>
		public void Logout()
		{
			OrangeGameInfo.IsLoggedIn = false;
		}

		/// <summary>
		/// "" when the string has no pair of that name.
		/// </summary>
		private static string GetValue(string gameInfoString, string name)
		{
			foreach (string info in gameInfoString.Split('&'))
			{
				if (info.StartsWith(name + "="))
					return info.Substring(name.Length + 1);
			}
			return "";
		}
	}
}
