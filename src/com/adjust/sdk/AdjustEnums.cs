/*
 * Declares the SDK's environment choice, its log levels and tags for binary JSON values.
 */
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
	/// <summary>
	/// Levels run from 1 for Verbose to 7 for Suppress, so zero names no level.
	/// </summary>
	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert,
		Suppress
	}
	/// <summary>
	/// Uses the same numbers, 1 to 7, as the tags in UTNotifications.
	/// </summary>
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}
