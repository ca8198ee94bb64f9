namespace Talvovik
{
	/// <summary>
	/// Platform
	/// </summary>
	public enum Platform : int
	{
		/// <summary>
		/// it is not defined
		/// </summary>
		NONE = 0,
		/// <summary>
		/// web
		/// </summary>
		WEB = 1
	}
}
