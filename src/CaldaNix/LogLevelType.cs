namespace CaldaNix
{
	/// <summary>
	/// Log Level of OrangeLog
	/// </summary>
	public enum LogLevelType
	{
		DEBUG,
		INFO,
		WARN,
		ERROR
	}
}
