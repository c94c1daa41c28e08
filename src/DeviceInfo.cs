/*
 * Gathers a snapshot of the running device into a record whose fields are tagged with column
 * letters. Capture reads Unity's SystemInfo for hardware and graphics values and packs the support
 * flags into the Capabilities bitmask. It then calls the static Android helpers for identifier
 * tags, manufacturer, brand and the value stored in SerialNumber. Each helper wraps its Java or
 * JNI calls in a catch-all and returns an empty string (or 0) on any exception. Capture can
 * therefore still complete when those calls fail, for example off Android.
 */
using UnityEngine;

public sealed class DeviceInfo
{
	[Column("A")]
	public string DeviceModel;

	[Column("B")]
	public string DeviceName;

	[Column("C")]
	public string OperatingSystem;

	[Column("D")]
	public int ProcessorCount;

	[Column("E")]
	public string ProcessorType;

	[Column("F")]
	public int SystemMemorySize;

	[Column("G")]
	public string Language;

	[Column("H")]
	public string GraphicsDeviceName;

	[Column("I")]
	public string GraphicsDeviceVersion;

	[Column("J")]
	public int GraphicsMemorySize;

	[Column("K")]
	public int GraphicsApiLevel;

	[Column("L")]
	public int GraphicsShaderLevel;

	[Column("M")]
	public int MaxTextureSize;

	/// <summary>
	/// Bitmask filled by Capture. Each bit records one SystemInfo support flag, and bit 0x800 is
	/// set unconditionally.
	/// </summary>
	[Column("O")]
	public int Capabilities;

	[Column("P")]
	public string[] IdentifierTags;

	[Column("Q")]
	public string Manufacturer;

	[Column("R")]
	public string Brand;

	[Column("T")]
	public string SerialNumber;

	public static string GetAndroidId()
	{
		string empty = string.Empty;
		try
		{
			// Reads a static object field from one Java class and calls a no-argument method on
			// it. The result and a second string argument are then passed to a static string
			// method of another class.
			AndroidJavaClass androidJavaClass = new AndroidJavaClass(MessageFactory.LookupString(1648903945));
			AndroidJavaObject obj = androidJavaClass.GetStatic<AndroidJavaObject>(MessageFactory.LookupString(1648903980));
			AndroidJavaObject androidJavaObject = obj.Call<AndroidJavaObject>(MessageFactory.LookupString(1648977633), new object[0]);
			AndroidJavaClass androidJavaClass2 = new AndroidJavaClass(MessageFactory.LookupString(1648977560));
			empty = androidJavaClass2.CallStatic<string>(MessageFactory.LookupString(1648977569), new object[2]
			{
				androidJavaObject,
				MessageFactory.LookupString(1648977489)
			});
		}
		catch
		{
			empty = string.Empty;
		}
		return empty;
	}

	public static string GetSerialNumber()
	{
		string empty = string.Empty;
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass(MessageFactory.LookupString(1648903945));
			AndroidJavaObject obj = androidJavaClass.GetStatic<AndroidJavaObject>(MessageFactory.LookupString(1648903980));
			// Calls a one-argument method on the object from the static field, then calls a
			// no-argument string method on what comes back. Any failure along the chain yields an
			// empty string.
			AndroidJavaObject androidJavaObject = obj.Call<AndroidJavaObject>(MessageFactory.LookupString(1648913812), new object[1]
			{
				MessageFactory.LookupString(1648977472)
			});
			empty = androidJavaObject.Call<string>(MessageFactory.LookupString(1648977484), new object[0]);
		}
		catch
		{
			empty = string.Empty;
		}
		return empty;
	}

	public static string GetDeviceIdentifier()
	{
		string empty = string.Empty;
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass(MessageFactory.LookupString(1648903945));
			AndroidJavaObject obj = androidJavaClass.GetStatic<AndroidJavaObject>(MessageFactory.LookupString(1648903980));
			AndroidJavaObject androidJavaObject = obj.Call<AndroidJavaObject>(MessageFactory.LookupString(1648913812), new object[1]
			{
				MessageFactory.LookupString(1648977534)
			});
			// Adds one more hop compared with GetSerialNumber: the result of the one-argument call
			// gives another object, and the string is read from that object.
			AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>(MessageFactory.LookupString(1648977515), new object[0]);
			empty = androidJavaObject2.Call<string>(MessageFactory.LookupString(1648977411), new object[0]);
		}
		catch
		{
			empty = string.Empty;
		}
		return empty;
	}

	public static string GetManufacturerName()
	{
		string empty = string.Empty;
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass(MessageFactory.LookupString(1648977463));
			// Reads a static string field directly, without creating any instance.
			empty = androidJavaClass.GetStatic<string>(MessageFactory.LookupString(1648977452));
		}
		catch
		{
			empty = string.Empty;
		}
		return empty;
	}

	public static string GetBrandName()
	{
		string empty = string.Empty;
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass(MessageFactory.LookupString(1648977463));
			empty = androidJavaClass.GetStatic<string>(MessageFactory.LookupString(1648978394));
		}
		catch
		{
			empty = string.Empty;
		}
		return empty;
	}

	public static int GetSdkVersion()
	{
		int result = 0;
		try
		{
			// Uses raw JNI instead of the AndroidJavaClass wrapper. It finds the class, resolves a
			// static field by name and type signature, then reads it as an int. It returns 0 if
			// any step throws.
			System.IntPtr intPtr = AndroidJNI.FindClass(MessageFactory.LookupString(1648978380));
			System.IntPtr staticFieldID = AndroidJNI.GetStaticFieldID(intPtr, MessageFactory.LookupString(1648978413), MessageFactory.LookupString(1648914827));
			result = AndroidJNI.GetStaticIntField(intPtr, staticFieldID);
		}
		catch
		{
			result = 0;
		}
		return result;
	}

	public static string GetFingerprint()
	{
		string empty = string.Empty;
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass(MessageFactory.LookupString(1648903945));
			AndroidJavaObject obj = androidJavaClass.GetStatic<AndroidJavaObject>(MessageFactory.LookupString(1648903980));
			AndroidJavaObject androidJavaObject = obj.Call<AndroidJavaObject>(MessageFactory.LookupString(1648978331), new object[0]);
			// Reads an instance string field with Get rather than calling a method.
			empty = androidJavaObject.Get<string>(MessageFactory.LookupString(1648978354));
		}
		catch
		{
			empty = string.Empty;
		}
		return empty;
	}

	/// <summary>
	/// Returns null, not an empty array, when neither identifier could be read. Each identifier
	/// that is present gets its own prefix, so the array holds at most two entries.
	/// </summary>
	public static string[] BuildIdentifierTags()
	{
		string[] result = null;
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		string serialNumber = GetSerialNumber();
		if (!string.IsNullOrEmpty(serialNumber))
		{
			list.Add(MessageFactory.LookupString(1648978336) + serialNumber);
		}
		string deviceIdentifier = GetDeviceIdentifier();
		if (!string.IsNullOrEmpty(deviceIdentifier))
		{
			// Before the prefix is added, every occurrence of a looked-up substring is stripped
			// from the identifier.
			string item = MessageFactory.LookupString(1648978256) + deviceIdentifier.Replace(MessageFactory.LookupString(1648942773), string.Empty);
			list.Add(item);
		}
		if (list.Count > 0)
		{
			result = list.ToArray();
		}
		return result;
	}

	public static DeviceInfo Capture()
	{
		DeviceInfo deviceInfo = new DeviceInfo();
		deviceInfo.DeviceModel = SystemInfo.deviceModel;
		deviceInfo.DeviceName = SystemInfo.deviceName;
		deviceInfo.OperatingSystem = SystemInfo.operatingSystem;
		deviceInfo.ProcessorCount = SystemInfo.processorCount;
		deviceInfo.ProcessorType = SystemInfo.processorType;
		deviceInfo.SystemMemorySize = SystemInfo.systemMemorySize;
		deviceInfo.Language = Application.systemLanguage.ToString();
		deviceInfo.GraphicsDeviceName = SystemInfo.graphicsDeviceName;
		deviceInfo.GraphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;
		deviceInfo.GraphicsMemorySize = SystemInfo.graphicsMemorySize;
		deviceInfo.GraphicsShaderLevel = SystemInfo.graphicsShaderLevel;
		deviceInfo.MaxTextureSize = SystemInfo.maxTextureSize;
		deviceInfo.IdentifierTags = BuildIdentifierTags();
		deviceInfo.Manufacturer = GetManufacturerName();
		deviceInfo.Brand = GetBrandName();
		// The SerialNumber field is filled from GetFingerprint, not from GetSerialNumber.
		// GetSerialNumber's value goes into IdentifierTags instead.
		deviceInfo.SerialNumber = GetFingerprint();
		// Each support check ORs in a separate bit. A device with an accelerometer, a gyroscope
		// and shadows, and nothing else, ends with Capabilities = 0x2|0x8|0x200|0x800 = 0xA0A.
		if (SystemInfo.supports3DTextures)
		{
			deviceInfo.Capabilities |= 0x1;
		}
		if (SystemInfo.supportsAccelerometer)
		{
			deviceInfo.Capabilities |= 0x2;
		}
		if (SystemInfo.supportsComputeShaders)
		{
			deviceInfo.Capabilities |= 0x4;
		}
		if (SystemInfo.supportsGyroscope)
		{
			deviceInfo.Capabilities |= 0x8;
		}
		if (SystemInfo.supportsImageEffects)
		{
			deviceInfo.Capabilities |= 0x10;
		}
		if (SystemInfo.supportsInstancing)
		{
			deviceInfo.Capabilities |= 0x20;
		}
		if (SystemInfo.supportsLocationService)
		{
			deviceInfo.Capabilities |= 0x40;
		}
		if (SystemInfo.supportsRenderTextures)
		{
			deviceInfo.Capabilities |= 0x80;
		}
		if (SystemInfo.supportsRenderToCubemap)
		{
			deviceInfo.Capabilities |= 0x100;
		}
		if (SystemInfo.supportsShadows)
		{
			deviceInfo.Capabilities |= 0x200;
		}
		if (SystemInfo.supportsSparseTextures)
		{
			deviceInfo.Capabilities |= 0x400;
		}
		deviceInfo.Capabilities |= 0x800;
		if (SystemInfo.supportsVibration)
		{
			deviceInfo.Capabilities |= 0x1000;
		}
		return deviceInfo;
	}
}
