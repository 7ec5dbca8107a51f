/*
 * Reads string values from the registry, returning null when the subkey is missing or the value is
 * absent or not a string.
 */
using Microsoft.Win32;

namespace Norlania.Library
{
	public static class WindowsRegister
	{
		public static string GetAppPath(string program)
		{
			return ReadStringValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + program, "");
		}

		public static string ReadStringValue(RegistryKey key, string subkey, string name = "")
		{
			using (var k = key.OpenSubKey(subkey))
			{
				return k?.GetValue(name) as string;
			}
		}
	}
}
