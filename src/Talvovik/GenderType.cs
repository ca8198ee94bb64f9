namespace Talvovik
{
	/// <summary>
	/// Gender Type
	/// </summary>
	public enum GenderType : int
	{
		/// <summary>
		/// it is not defined
		/// </summary>
		NONE = 0,
		/// <summary>
		/// male
		/// </summary>
		MALE = 1,
		/// <summary>
		/// female 
		/// </summary>
		FEMALE = 2
	}
}
