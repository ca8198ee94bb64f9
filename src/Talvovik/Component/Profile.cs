namespace Talvovik.Component
{
	public interface IProfile
	{
	}

	/// <summary>
	/// Profile component.
	/// </summary>
	public class Profile : IProfile
	{
	}
}
