using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EVTADOR.Support
{
	/// <summary>
	/// Reads volume information of a drive.
	/// </summary>
	public static class VolumeInformation
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
			out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
			StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

		/// <summary>
		/// The serial number of the volume at <paramref name="root"/> (e.g. "C:\"), or -1 when it
		/// cannot be read (no such drive, or not Windows).
		/// </summary>
		public static long GetVolumeSerialNumber(string root)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return -1;

			uint serialNumber, maximumComponentLength, fileSystemFlags;
			if (!GetVolumeInformation(root, null, 0, out serialNumber, out maximumComponentLength, out fileSystemFlags, null, 0))
				return -1;

			return serialNumber;
		}
	}
}
