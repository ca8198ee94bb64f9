using CaldaNix.Internal;

namespace Talvovik.Component
{
	public interface IPlayer
	{
		string Language { get; set; }
	}

	/// <summary>
	/// Player component. The language goes with the launch query.
	/// </summary>
	public class Player : IPlayer
	{
		public string Language
		{
			get
			{
				return PlayerInfo.Instance.Language;
			}
			set
			{
				PlayerInfo.Instance.Language = value;
			}
		}
	}
}
