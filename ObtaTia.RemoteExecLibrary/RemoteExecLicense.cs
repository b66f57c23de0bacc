/*
 * Decides the current licence. CheckLicenseKey validates the key stored under the machine registry
 * key, or falls back to the evaluation check, then publishes the result in LicenseInformation and
 * Global.Edition. TryKey validates a typed key first and only then writes it to the registry and
 * runs CheckLicenseKey again, so a refused key is never stored.
 */
using Microsoft.Win32;
using NativeLibrary;
using ObtaTia.DocumentLibrary;

namespace ObtaTia.RemoteExecLibrary
{
	/// <summary>The console's licence: the stored key, else the evaluation.</summary>
	public static class RemoteExecLicense
	{
		public const string KeyValueName = "LicenseKey";

		public static LicenseInformation LicenseInformation;

		public static bool CheckLicenseKey()
		{
			LicenseInformation information = null;
			string key = Global.MachineApplicationKey?.GetValue(KeyValueName) as string;
			bool valid = key != null
				? LicenseHelper.CheckKey(Product.RemoteExec, key, ref information)
				: LicenseHelper.CheckEvaluation(Product.RemoteExec, ref information);
			LicenseInformation = information;
			// An invalid licence gives no modules: the edition becomes 0.
			Global.Edition = valid ? information.Modules : 0;
			return valid;
		}

		/// <summary>Checks a typed key; a valid one is stored and becomes the licence.</summary>
		public static bool TryKey(string key, out LicenseInformation information)
		{
			information = null;
			if (!LicenseHelper.CheckKey(Product.RemoteExec, key, ref information))
			{
				return false;
			}
			using (RegistryKey machineKey = Registry.LocalMachine.CreateSubKey(Global.RegistryPath))
			{
				machineKey.SetValue(KeyValueName, key);
			}
			// InitRegistryKeys runs before the recheck, which reads the stored key through
			// Global.MachineApplicationKey.
			Global.InitRegistryKeys();
			return CheckLicenseKey();
		}
	}
}
