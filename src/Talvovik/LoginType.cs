namespace Talvovik
{
	/// <summary>
	/// Login Type
	/// </summary>
	public enum LoginType : int
	{
	}
}
