// Stands in for the device side of the game's network plug-in: no device here, so it answers plain defaults.
using System;

public static class NetworkNative
{
	// One id for this run of the program, as a device keeps one.
	static readonly string s_DeviceId = Guid.NewGuid().ToString("N");

	public static string getUniqueDeviceId() { return s_DeviceId; }

	public static int getNativeVersionCode() { return 1; }

	// No push service here: no registration id comes back.
	public static void createRegistrationId() { }

	public static void setHost() { }

	public static void setSidToken(string token) { }
}
