using CaldaNix.Internal;

namespace Talvovik.Component
{
	public interface ILaunching
	{
		void LoadLaunchingInfo(OrangeDelegate callback);
		OrangeResult GetLaunchingState();
	}

	/// <summary>
	/// Launching component: keeps the game's callback under a handle and hands that handle to
	/// LaunchingImpl.
	/// </summary>
	public class Launching : LaunchingImpl, ILaunching
	{
		public void LoadLaunchingInfo(OrangeDelegate callback)
		{
			base.LoadLaunchingInfo(CallbackHandler.AddCallback(callback));
		}

		/// <summary>
		/// Call this only after a successful load.
		/// </summary>
		public OrangeResult GetLaunchingState()
		{
			return GetLaunchingStateResult();
		}
	}
}
