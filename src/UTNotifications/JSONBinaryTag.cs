using System;
namespace UTNotifications
{
    /// <summary>
    /// Enumeration used to construct a JSON object and any of the child values.
    /// </summary>
    public enum JSONBinaryTag 
    {
		/// <summary>
		/// Values must match the tags already used in stored binary data. This enum duplicates the
		/// one in com.adjust.sdk, and the separate namespaces prevent a name clash.
		/// </summary>
		Array		= 1,
		Class		= 2,
		Value		= 3,
		IntValue	= 4,
		DoubleValue	= 5,
		BoolValue	= 6,
		FloatValue	= 7,
    }
}
