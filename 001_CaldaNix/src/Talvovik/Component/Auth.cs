namespace Talvovik.Component
{
	public interface IAuth
	{
	}

	/// <summary>
	/// Auth component.
	/// </summary>
	public class Auth : IAuth
	{
	}
}
