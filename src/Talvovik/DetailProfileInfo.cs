namespace Talvovik
{
	/// <summary>
	/// Detail profile of a player, handed to a DetailProfileDelegate.
	/// </summary>
	public class DetailProfileInfo
	{
	}
}
