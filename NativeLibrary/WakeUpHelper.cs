namespace NativeLibrary
{
	/// <summary>
	/// The wake-up scanner's state for one process: the folder it works in and whether it scans.
	/// </summary>
	public static class WakeUpHelper
	{
		public static string Folder;
		public static bool WakeUpScan = true;

		public static void InitWakeUp(string folder)
		{
			Folder = folder;
		}

		public static void Uninit()
		{
			Folder = null;
			WakeUpScan = false;
		}
	}
}
