namespace Talvovik
{
	/// <summary>
	/// Service Zone
	/// </summary>
	public enum ServiceZone : int
	{
		DEV_KR,
		ALPHA_KR,
		ALPHA_JP,
		REAL_KR,
		REAL_US
	}
}
