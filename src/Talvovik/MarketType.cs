namespace Talvovik
{
	/// <summary>
	/// Market Type
	/// </summary>
	public enum MarketType : int
	{
		FACEBOOK,
		GOOGLE,
		APPLE,
		DRAMETOR
	}
}
